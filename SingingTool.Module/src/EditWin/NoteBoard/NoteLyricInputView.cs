/*
 * An overlay text box for typing one note's lyric. LayoutAndShowWithNote remembers the note, has
 * the owner place the view, then fills, sizes and focuses the box. Enter, Tab, Esc and focus loss
 * each pass the current text and that same note back to the owner, which decides what happens
 * next. HideAndClearText ends the edit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SingingTool.Library.UI;

using SingingTool.Model;

namespace SingingTool.Module.EditWin.NoteBoard
{
    /// <summary>
    /// NoteLyricInputView.xaml 的交互逻辑
    /// </summary>
    public partial class NoteLyricInputView : UserControl
    {
        private INote _actingOnNote;
        private NoteLyricInputOwner _owner;
        public NoteLyricInputView(NoteLyricInputOwner owner)
        {
            InitializeComponent();
            textBox.LostFocus += TextBox_LostFocus;
            _owner = owner;
        }
        private void TextBox_LostFocus(object sender,RoutedEventArgs e)
        {
            // Focus loss is only reported while the overlay is shown, so a focus change after
            // HideAndClearText does not report the edit a second time.
            if (Visibility == Visibility.Visible)
            {
                _owner.ActionForLyricInputLostFocus(textBox.Text, _actingOnNote);
            }
        }
        public string GetText()
        {
            return textBox.Text;
        }
        public INote GetActingNote()
        {
            return _actingOnNote;
        }
        public void LayoutAndShowWithNote(INote note,double noteHeight, string shownText)
        {
            _actingOnNote = note;
            _owner.LayoutNoteLyricInputOnNote(note);
            textBox.Text = shownText;
            // Example: a note 20 high gives a box 22 high and, with the next line, an 11-point
            // font.
            Height = noteHeight + 2;
            textBox.FontSize = Height * 0.5;//use half
            // The focus call is sent back to the UI thread from a separate thread.
            // Dispatcher.Invoke then has to wait until the UI thread is free, so the focus runs
            // after this method and its caller have returned.
            System.Threading.Thread focusThread = new System.Threading.Thread(() =>
            {
                this.Dispatcher.Invoke(() => {
                    ShowTextBox();
                });
            }
            );
            focusThread.Start();
        }
        private void ShowTextBox()
        {
            textBox.Focus();
            textBox.SelectAll();
            // Capturing the mouse sends the following clicks to the text box while it is being
            // edited.
            textBox.CaptureMouse();
        }
        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _owner.ActionForEnterKeyInLyricInput(textBox.Text, _actingOnNote);
            }
            else if (e.Key == Key.Tab)
            {
                _owner.ActionForTabKeyInLyricInput(textBox.Text, _actingOnNote);
            }
            else if (e.Key == Key.Escape)
            {
                _owner.ActionForEscKeyInLyricInput(textBox.Text, _actingOnNote);
            }
        }

        public void HideAndClearText()
        {
            // The overlay is hidden before the text is cleared, so the focus-loss check above
            // already sees it as hidden.
            Visibility = Visibility.Hidden;
            textBox.Text = string.Empty;
        }
    }
}
