/*
 * Shows a single note as a clickable vibrato button. Its background uses the theme brush passed in
 * by the board, and its label shows the lyric plus any pronunciation. Hovering over the background
 * rectangle draws a white border. A left press sends a view signal to the board. Font size is
 * recomputed on each layout pass so the text scales with the view's height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SingingTool.Model;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Library;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.NoteVibratoButton
{
    /// <summary>
    /// Interaction logic for NoteVibratoButtonView.xaml
    /// </summary>
    public partial class NoteVibratoButtonView : UserControl, IBindDataView
    {
        /// <summary>
        /// Signal name that NoteVibratoButtonBoard compares against in HandleViewSignal.
        /// </summary>
        public static readonly string VibratoBtnClick = "VibratoBtnClick";

        private INote _note;
        public INote Note
        {
            get { return _note; }
        }

        public IUniqueHashDataProvider BindingData
        {
            get { return _note; }
            // A value that is not an INote leaves _note null, and UpdateUiForStates then leaves
            // the UI unchanged.
            set { _note = value as INote; }
        }

        public MD5Data DataUniqueHashValue { get; set; }

        public NoteVibratoButtonView()
        {
            InitializeComponent();

            bgRect.PreviewMouseLeftButtonDown += Btn_PreviewMouseLeftButtonDown;
            bgRect.IsMouseDirectlyOverChanged += NoteView_IsMouseDirectlyOverChanged;
            LayoutUpdated += NoteView_LayoutUpdated;
        }

        /// <summary>
        /// Hover tracks only the background rectangle, so the border is drawn or removed as the
        /// pointer enters or leaves bgRect itself.
        /// </summary>
        private void NoteView_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (bgRect.IsMouseDirectlyOver)
            {
                SetNoteOnHover();
            }
            else
            {
                SetNoteOutOfHover();
            }
        }

        private void SetNoteOnHover()
        {
            border.BorderThickness = new Thickness(2);
            border.BorderBrush = Brushes.White;
        }

        private void SetNoteOutOfHover()
        {
            border.BorderThickness = new Thickness(0);
        }

        private void Btn_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Button 控件，会吞掉 PreviewMouseLeftButtonDown，影响 UI 交互。
            ViewSignalMgr.SendSignal(this, VibratoBtnClick, e);
            // Marking the preview event handled stops it from routing further, so the press is
            // reported once, by the signal only.
            e.Handled = true;
        }

        public void OnBindingData()
        {
        }

        public void OnUnbindingData()
        {
        }

        /// <summary>
        /// Does nothing while no note is bound, so an unbound view keeps its previous background
        /// and text.
        /// </summary>
        internal void UpdateUiForStates(Brush themeColorBrush)
        {
            if (_note != null)
            {
                bg.Background = themeColorBrush;
                label.Content = BuildNoteText(_note);
            }
        }

        private static string BuildNoteText(INote note)
        {
            // The pronunciation is appended in square brackets only when it is not empty. For
            // example, lyric "la" with pronunciation "lo" gives "la[lo]", and with no
            // pronunciation gives "la".
            string noteText = string.Copy(note.Lyric);

            if (!string.IsNullOrEmpty(note.Pronouncing))
            {
                noteText += "[" + note.Pronouncing + "]";
            }

            return noteText;
        }

        private void NoteView_LayoutUpdated(object sender, System.EventArgs e)
        {
            // 貌似 XAML 做不到将 label 的字体大小设为高度的 50%，所以采用了这种方式。
            double oldSize = label.FontSize;
            // Font size is half the actual height, with a floor of 10. A height of 30 gives 15,
            // and a height of 14 gives 10. Assigning only on change means the next layout pass,
            // which follows a font change, finds the size equal and stops.
            double newSize = Math.Max(10, ActualHeight * 0.5);
            if (oldSize != newSize)
            {
                label.FontSize = newSize;
            }
        }


    }
}
