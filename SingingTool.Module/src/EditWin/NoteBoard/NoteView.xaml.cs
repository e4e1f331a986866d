/*
 * Draws one note on the note board and turns mouse input on it into named signals, sent through
 * ViewSignalMgr with this view as the sender; the listeners do the editing. The body and two edge
 * strips share one set of press, move and release handlers, and the sender picks the _center,
 * _left or _right signal. A flag set on a left press gates the move and release signals.
 * UpdateUiForStates repaints the note from the bound note and a theme brush, and stores that brush
 * for the hover border. SlashLineBgView draws a clipped diagonal hatch.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Model;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using System.Windows.Threading;

namespace SingingTool.Module.EditWin.NoteBoard
{
    public partial class NoteView : UserControl, IBindDataView
    {
        
        /// <summary>
        /// There is one key per press, move and release for each region: _center for the note body,
        /// _left and _right for the edge strips.
        /// </summary>
        public static readonly string LeftMouseDown_center = "lMouseDown_center";
        public static readonly string MouseMove_center = "mouseMove_center";
        public static readonly string LeftMouseUp_center = "lMouseUp_center";

        public static readonly string LeftMouseDown_left = "lmouseDown_left";
        public static readonly string MouseMove_left = "mouseMove_left";
        public static readonly string LeftMouseUp_left = "lMouseUp_left";

        public static readonly string LeftMouseDown_right = "lmouseDown_right";
        public static readonly string MouseMove_right = "mouseMove_right";
        public static readonly string LeftMouseUp_right = "lMouseUp_right";

        /// <summary>
        /// Sent from the tunnelling preview event and marked handled, so children do not act on the
        /// double-click.
        /// </summary>
        public static readonly string EditLyricOnDoubleClick = "EditLyric";

        public static readonly string RightMouseBtnDown = "RightMouseDown";

        public NoteView()
        {
            InitializeComponent();
            this.LayoutUpdated += NoteView_LayoutUpdated;
            this.MouseLeftButtonDown += NoteView_leftMouseDown;
            this.MouseMove += NoteView_MouseMove;
            this.MouseLeftButtonUp += NoteView_leftMouseUp;
            // The edge strips share the body's handlers. In each handler, the sender decides which
            // region's signal is sent.
            leftDragArea.MouseLeftButtonDown += NoteView_leftMouseDown;
            leftDragArea.MouseMove += NoteView_MouseMove;
            leftDragArea.MouseLeftButtonUp += NoteView_leftMouseUp;
            rightDragArea.MouseLeftButtonDown += NoteView_leftMouseDown;
            rightDragArea.MouseMove += NoteView_MouseMove;
            rightDragArea.MouseLeftButtonUp += NoteView_leftMouseUp;
            this.PreviewMouseDoubleClick += NoteView_PreviewMouseDoubleClick;
            this.PreviewMouseMove += NoteView_PreviewMouseMove;

            // Preview events tunnel from this view down to the strip. The strip's cursor is set
            // after the view's, so it wins over the body's hand cursor.
            leftDragArea.PreviewMouseMove += LeftAndRightDragArea_PreviewMouseMove;
            rightDragArea.PreviewMouseMove += LeftAndRightDragArea_PreviewMouseMove;

            this.MouseRightButtonDown += NoteView_MouseRightButtonDown;
            // Hover is on while the pointer is directly over the background rectangle or either
            // strip.
            bgRect.IsMouseDirectlyOverChanged += NoteView_IsMouseDirectlyOverChanged;
            leftDragArea.IsMouseDirectlyOverChanged += NoteView_IsMouseDirectlyOverChanged;
            rightDragArea.IsMouseDirectlyOverChanged += NoteView_IsMouseDirectlyOverChanged;
        }

        private void NoteView_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (bgRect.IsMouseDirectlyOver || leftDragArea.IsMouseDirectlyOver || rightDragArea.IsMouseDirectlyOver)
            {
                SetNoteOnHover();
            }else
            {
                SetNoteOutOfHover();
            }
        }
        private void SetNoteOnHover()
        {
            border.BorderThickness = new Thickness(2);
            borderMask.BorderThickness = new Thickness(2);
            // _themeColorBrush stays null until UpdateUiForStates has run once.
            border.BorderBrush = _themeColorBrush;
            borderMask.Visibility = Visibility.Visible;
        }
        private void SetNoteOutOfHover()
        {
            border.BorderThickness = new Thickness(1);
            borderMask.BorderThickness = new Thickness(1);
            border.BorderBrush = _normalBorderBrush;
            borderMask.Visibility = Visibility.Hidden;
        }

        private void NoteView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewSignalMgr.SendSignal(this, NoteView.EditLyricOnDoubleClick, e);
            e.Handled = true;
        }
        private void NoteView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewSignalMgr.SendSignal(this, NoteView.RightMouseBtnDown, e);
            e.Handled = true;
        }

        private void LeftAndRightDragArea_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(EditWinController.Instance.AppStatus.ToolType == ToolType.Pencil)
            {
                // A null cursor falls back to the inherited cursor while the pencil tool is
                // active.
                this.Cursor = null;
            }else
            {
                this.Cursor = Cursors.SizeWE;
            }
        }

        private void NoteView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (EditWinController.Instance.AppStatus.ToolType == ToolType.Pencil)
            {
                this.Cursor = null;
            }else
            {
                this.Cursor = Cursors.Hand;
            }
        }

        private void NoteView_LayoutUpdated(object sender, EventArgs e)
        {
            // The strips are hidden when the note is no wider than both strips together. Example:
            // with 5-wide strips, a width of 10 hides them and a width of 11 shows them.
            if (Width > leftDragArea.Width + rightDragArea.Width)
            {
                leftDragArea.Visibility = Visibility.Visible;
                rightDragArea.Visibility = Visibility.Visible;
            }else
            {
                leftDragArea.Visibility = Visibility.Hidden;
                rightDragArea.Visibility = Visibility.Hidden;
            }
            double originFontSize = label.FontSize;
            // The label font is half the rendered height, at least 10. A height of 30 gives 15,
            // and a height of 16 gives 10.
            double newFontSize = Math.Max(10, this.ActualHeight * 0.5);
            // This handler runs after every layout pass. The font size is only written when the
            // value actually changes.
            if (originFontSize != newFontSize)
            {
                label.FontSize = newFontSize;
            }
        }
        /// <summary>
        /// Marking the event handled stops a strip's press from bubbling up to this view's own
        /// handler and being sent a second time as a center press. Capturing the pressed element
        /// makes the later moves and the release arrive with that same sender, so each down signal
        /// is matched by an up signal from the same region.
        /// </summary>
        private void NoteView_leftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender == leftDragArea)
            {
                ViewSignalMgr.SendSignal(this, NoteView.LeftMouseDown_left, e);
                e.Handled = true;
                leftDragArea.CaptureMouse();
            }else if (sender == rightDragArea)
            {
                ViewSignalMgr.SendSignal(this, NoteView.LeftMouseDown_right, e);
                e.Handled = true;
                rightDragArea.CaptureMouse();
            }else
            {
                ViewSignalMgr.SendSignal(this, NoteView.LeftMouseDown_center, e);
                e.Handled = true;
                this.CaptureMouse();
            }
            _isLeftMouseDown = true;
        }
        private void NoteView_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a left press that started here, such as plain hovering, send no
            // signal.
            if (_isLeftMouseDown)
            {
                if (sender == leftDragArea)
                {
                    ViewSignalMgr.SendSignal(this, NoteView.MouseMove_left, e);
                    e.Handled = true;
                }
                else if (sender == rightDragArea)
                {
                    ViewSignalMgr.SendSignal(this, NoteView.MouseMove_right, e);
                    e.Handled = true;
                }
                else
                {
                    ViewSignalMgr.SendSignal(this, NoteView.MouseMove_center, e);
                    e.Handled = true;
                }
            }
        }
        
        private void NoteView_leftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a matching press here is ignored. The flag is cleared before the
            // signal is sent.
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                if (sender == leftDragArea)
                {
                    ViewSignalMgr.SendSignal(this, NoteView.LeftMouseUp_left, e);
                    e.Handled = true;
                    leftDragArea.ReleaseMouseCapture();
                }
                else if (sender == rightDragArea)
                {
                    ViewSignalMgr.SendSignal(this, NoteView.LeftMouseUp_right, e);
                    e.Handled = true;
                    rightDragArea.ReleaseMouseCapture();
                }
                else
                {
                    ViewSignalMgr.SendSignal(this, NoteView.LeftMouseUp_center, e);
                    e.Handled = true;
                    this.ReleaseMouseCapture();
                }
            }
        }

        public INote Note
        {
            get { return _note; }
        }
        /// <summary>
        /// One grey brush, shared by all note views, is used for the border when the note is not
        /// hovered.
        /// </summary>
        private static Brush _normalBorderBrush = new SolidColorBrush(Color.FromArgb(255, 151, 151, 151));
        private INote _note;
        private Brush _themeColorBrush;
        private bool _isLeftMouseDown = false;

        public IUniqueHashDataProvider BindingData
        {
            get
            {
                return _note;
            }
            set
            {
                // A value that is not an INote leaves _note null.
                _note = value as INote;
            }
        }

        MD5Data IBindDataView.DataUniqueHashValue { get;set; }

        /// <summary>
        /// Builds the lyric, followed by the pronunciation in brackets when there is one. For
        /// example, lyric "la" with pronunciation "lo" gives "la[lo]". The note and its Lyric must
        /// be non-null here.
        /// </summary>
        private string BuildNoteText(INote note)
        {
            var data = string.Copy(note.Lyric);

            if (!string.IsNullOrEmpty(note.Pronouncing))
            {
                data += string.Format("[{0}]", note.Pronouncing);
            }
            return data;
        }

        /// <summary>
        /// Refreshes text, colours, the warning hatch, the tooltip and the head tag from the bound
        /// note. The theme brush is also kept for hover.
        /// </summary>
        public void UpdateUiForStates(Brush themeColorBrush)
        {
            label.Content = BuildNoteText(_note);
            label.Foreground = Brushes.White;

            if (_note != null)
            {
                _themeColorBrush = themeColorBrush;
                bg.Background = themeColorBrush;
                borderMask.Opacity = 0.3;
                // A selected note gets a light white mask; an unselected one is dimmed by a darker
                // black mask.
                if (_note.Selected)
                {
                    bgMask.Background = Brushes.White;
                    bgMask.Opacity = 0.15;
                }
                else
                {
                    bgMask.Background = Brushes.Black;
                    bgMask.Opacity = 0.4;
                }
                // Length validation runs before LengthValidateTag is read below and in
                // GetToolTipContentForNote.
                ValidationController.Instance.ValidateNoteLength(_note);
                if (_note.Overlaped || _note.LengthValidateTag != NoteLengthValidateTag.None)
                {
                    // The hatch takes this view's own Visibility value.
                    slashBg.Visibility = Visibility;
                }else
                {
                    slashBg.Visibility = Visibility.Hidden;
                }
                string toolTipString = GetToolTipContentForNote(_note);
                if(!string.IsNullOrEmpty(toolTipString))
                {
                    _noteToolTip.Visibility = Visibility.Visible;
                    _noteToolTip.Content = toolTipString;
                }
                else
                {
                    _noteToolTip.Visibility = Visibility.Hidden;
                }

                leftDragArea.IsEnabled = true;
                rightDragArea.IsEnabled = true;
                IsEnabled = true;

                // The tag grid is reset to hidden on each refresh. Tag values other than SilTag
                // and SpTag show the grid but keep its previous text.
                headTagGrid.Visibility = Visibility.Hidden;
                if (_note.HeadTag != NoteHeadTag.NoTag)
                {
                    headTagGrid.Visibility = Visibility.Visible;
                    if (_note.HeadTag == NoteHeadTag.SilTag)
                    {
                        headTagTxt.Text = "0";
                    }
                    else if(_note.HeadTag == NoteHeadTag.SpTag)
                    {
                        headTagTxt.Text = "V";
                    }
                }


                return;

            }

        }
        /// <summary>
        /// Returns an empty string when there is no active singing track. Otherwise the first
        /// matching problem wins: out of the singer's pitch range, then overlap, then too long,
        /// then too short. Example: with a range of 40 to 70, key 72 gives the range message even
        /// if the note also overlaps.
        /// </summary>
        public string GetToolTipContentForNote(INote note)
        {
            string content = string.Empty;
            var activeTrack = AppController.Instance.GetActiveSingingTrack() as SingingTrack;
            if(activeTrack == null) { return content; }
            var aisinger = AISingerController.Instance.AllSingers[activeTrack.AISingerId];
            if (note.KeyIndex > aisinger.HighPitchKeyIndex || note.KeyIndex < aisinger.LowPitchKeyIndex)
            {
                content = "超过歌手舒适音域";
            }
            else if (note.Overlaped)
            {
                content = "音符重叠了哟";
            }else if(note.LengthValidateTag == NoteLengthValidateTag.TooLong)
            {
                content = "音符太长了";
            }else if(note.LengthValidateTag == NoteLengthValidateTag.TooShort)
            {
                content = "音符太短了";
            }
            return content;
        }
        public void OnBindingData()
        {
        }
        
        public void OnUnbindingData()
        {
        }
    }

    /// <summary>
    /// Hatches its area with parallel 45-degree lines, 10 units apart. Each line runs from a start
    /// point down and to the right by ActualHeight on both axes. Start points are placed down the
    /// left edge and along the top edge. Example: at 30 by 20, lines start at (0,0), (0,10), (10,0)
    /// and (20,0), and the parts outside the bounds are clipped.
    /// </summary>
    class SlashLineBgView : FrameworkElement
    {
        /// <summary>
        /// Reused for each line's end point instead of making a new Point every time.
        /// </summary>
        private Point _bottomRightPoint;
        /// <summary>
        /// A translucent white pen: alpha 80 of 255, one unit wide.
        /// </summary>
        private Pen _linePen = new Pen(new SolidColorBrush(Color.FromArgb(80, 255, 255, 255)), 1);

        private Double _slashXYstep = 10;

        public SlashLineBgView()
        {
            // Lines run past the bottom and right edges; clipping cuts them at the control's
            // bounds.
            this.ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Point topLeft = new Point(0,0);
            DrawSlashLine(drawingContext, ref topLeft);
            // The loop starts one step in because the corner line from (0,0) is already drawn. X
            // stays 0 here.
            for (Double y = _slashXYstep;y < this.ActualHeight;y+= _slashXYstep)
            {
                topLeft.Y = y;
                DrawSlashLine(drawingContext, ref topLeft);
            }
            // Y goes back to the top edge before walking along it; the corner is skipped again.
            topLeft.Y = 0;
            for (Double x = _slashXYstep; x < this.ActualWidth; x += _slashXYstep)
            {
                topLeft.X = x;
                DrawSlashLine(drawingContext, ref topLeft);
            }
        }

        private void DrawSlashLine(DrawingContext dc,ref Point topLeftPoint)
        {
            // Both offsets equal the height, so the line has a slope of 1 and reaches the bottom
            // edge from any start point on the top edge.
            _bottomRightPoint.X = topLeftPoint.X + ActualHeight;
            _bottomRightPoint.Y = topLeftPoint.Y + ActualHeight;
            dc.DrawLine(_linePen, topLeftPoint, _bottomRightPoint);
        }

    }
}
