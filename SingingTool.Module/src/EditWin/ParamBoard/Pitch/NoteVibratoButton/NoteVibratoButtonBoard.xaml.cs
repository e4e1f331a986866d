/*
 * Places one vibrato button over each note of the active singing track while pitch editing is in
 * the vibrato-select input mode. Controller events rebuild the buttons through UpdateView, while
 * zoom and size changes only re-lay them out. All button views are colored with a brush built from
 * the theme color of the track's AI singer. Clicking a button, when playback is not running,
 * starts vibrato editing for that note and switches the input mode to vibrato edit preview.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Const;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.NoteVibratoButton
{
    /// <summary>
    /// Interaction logic for NoteVibratoButtonBoard.xaml
    /// </summary>
    public partial class NoteVibratoButtonBoard : UserControl, IViewSignalReceiver, IReusableViewProvider<NoteVibratoButtonView>
    {
        /// <summary>
        /// When true, IsValidMode is false, so the board stays hidden.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        private ReusableViewMgr<NoteVibratoButtonView> _reusableViewMgr;
        /// <summary>
        /// Built from the active track's singer theme color string, and shared by every button view
        /// when it refreshes.
        /// </summary>
        private Brush _themeColorBrush;


        public NoteVibratoButtonBoard()
        {
            InitializeComponent();

            _reusableViewMgr = new ReusableViewMgr<NoteVibratoButtonView>(this);

            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            BaseController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;

            // The board's own size changes only re-lay out existing buttons and never rebuild
            // them.
            SizeChanged += NoteVibratoButtonBoard_SizeChanged;
        }

        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void NoteVibratoButtonBoard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateNoteViewLayout();
        }

        private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewLayout();
        }

        private void UpdateNoteViewLayout()
        {
            _reusableViewMgr.LayoutInUseViews();
        }


        /// <summary>
        /// Clicks are ignored during playback. Otherwise, vibrato editing starts with a one-note
        /// list in which the clicked note is also the current note. The method returns true whether
        /// or not it acted.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            INote note = (sender as NoteVibratoButtonView).Note;

            if (!AppController.Instance.IsPlaying() && signalName.Equals(NoteVibratoButtonView.VibratoBtnClick))
            {
                List<INote> notes = new List<INote>() { note };
                VibratoParamController.Instance.InitForEditingVibrato(notes, note);

                AppController.Instance.SetLineParamInputMode(LineParamInputMode.VibratoEditPreview);
            }

            return true;
        }


        public NoteVibratoButtonView BuildReusableView()
        {
            return new NoteVibratoButtonView();
        }

        public void LayoutReusableView(NoteVibratoButtonView view)
        {
            // Geometry comes from the piano roller metrics of EditWinController. The button spans
            // the note exactly, so its width is pixels per position times note.WidthPos and its
            // height is one key row.
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerTick = EditWinController.Instance.GetPianoRollerPixPerPos();

            INote note = view.Note;
            view.Width = pixPerTick * note.WidthPos;
            view.Height = noteHeight;
            view.SetValue(Canvas.LeftProperty, pixPerTick * note.StartPos);
            view.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(note.KeyIndex, noteHeight));
        }

        private double CalcNoteYforKeyIndex(int keyIndex, double noteHeight)
        {
            // Rows count down from the top visible key. A note at VisibleTopPianoKeyIndex sits at
            // Y 0, and one key lower sits at Y noteHeight.
            return noteHeight * (ToolConstValues.VisibleTopPianoKeyIndex - keyIndex);
        }

        private void UpdateNoteVibratoBtnViewStates()
        {
            _reusableViewMgr.UpdateInUseViews();
        }

        public void UpdateReusableView(NoteVibratoButtonView view)
        {
            view.UpdateUiForStates(_themeColorBrush);
        }

        public Panel ViewContainer()
        {
            return btnCanvas;
        }

        private void UpdateView()
        {
            // 注意：UpdateNoteViewReusable 必须在 _themeColorBrush 更新之后运行。
            UpdateThemeColorBrush();
            // In-use views are repainted with the new brush before the visibility check, even when
            // the board is about to be hidden.
            UpdateNoteVibratoBtnViewStates();

            // The board is hidden first, and shown again only when IsValidMode holds.
            this.Visibility = Visibility.Hidden;

            if (IsValidMode())
            {
                this.Visibility = Visibility.Visible;
                UpdateNoteVibratoBtnViewReusable();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam &&
                appStatus.EditParamType == ParamType.Pitch &&
                appStatus.LineParamInputMode == LineParamInputMode.VibratoEditSelect &&
                !IsPreviewMode;
        }

        private void UpdateThemeColorBrush()
        {
            // With no active singing track, the brush keeps its previous value.
            if (EditWinController.Instance.GetActiveSingingTrack() != null)
            {
                BrushConverter bc = new BrushConverter();
                String color = AISingerController.Instance.TryGetAISingerById(EditWinController.Instance.GetActiveSingingTrack().AISingerId).ThemeColorCode;
                // BrushConverter parses the color code string into a Brush.
                _themeColorBrush = (Brush)bc.ConvertFromString(color);
            }
        }

        private void UpdateNoteVibratoBtnViewReusable()
        {
            ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();

            // A missing track, or a track with no notes, clears every button view.
            if (track != null && track.ReadOnlyNoteList.Count > 0)
            {
                _reusableViewMgr.ShowViews(track.ReadOnlyNoteList);
            }
            else
            {
                _reusableViewMgr.ClearAllViews();
            }
        }
    }
}
