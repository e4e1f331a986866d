/*
 * Hosts the note editor: a piano-roll scroll viewer (pianoRoller) holding the note board, with
 * parameter and preview containers, a tempo/beat strip, play markers and a scroll/zoom board
 * around it, all following the view state held in EditWinController.Instance. The constructor
 * wires the helper grids, subscribes to controller events and applies the initial cursor and mask.
 * Most events end in UpdateView, which sizes the note board from zoom and content length and
 * scrolls the roller to the stored offsets. Scrolling feeds back the other way: ScrollChanged
 * converts pixel offsets into position and key units and writes them into the controller. The
 * class also serves as scroll/zoom info provider, reporting zoom levels and scales and forwarding
 * offset and zoom changes to the controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Module.Common;
using SingingTool.Const;
using SingingTool.Model;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Module.EditWin.NoteBoard;
using SingingTool.Module.EditWin.ParamBoard;
using SingingTool.Module.Play;
using SingingTool.Module.ScrollZoomBoard;
using SingingTool.Module.TempoAndBeat;
using SingingTool.Library.UI;
using SingingTool.Helper;

namespace SingingTool.Module.EditWin
{
    /// <summary>
    /// EditWinBoard.xaml 的交互逻辑
    /// </summary>
    public partial class EditWinBoard : UserControl, IPlayViewOwner, IScrollZoomInfoProvider, IViewSignalReceiver,ITouchPadInputHandler, IScrollZoomBoardMgr
    {
        /// <summary>
        /// Drag-to-scroll helper for pianoRoller. PreviewMouseDown records the start point and
        /// PreviewMouseMove drives the horizontal and vertical drag.
        /// </summary>
        ScrollWithDragingLogicUtil _scrollWithDragingLogicUtil;        

        public EditWinBoard()
        {
            InitializeComponent();
            _scrollWithDragingLogicUtil = new ScrollWithDragingLogicUtil(EditWinController.Instance, this,pianoRoller,pianoRoller);
            actingScrollZoomGrid.Init(this, EditWinController.Instance,true,true);
            actingScrollGridForPiano.Init(this, EditWinController.Instance,false,true);
            actingScrollZoomGridForTimeLine.Init(this, EditWinController.Instance, false,false);
            tempoBeatBoard.SetScrollZoomInfoProviderForTempoAndBeat(this);           
            // Model, track, note, parameter, edit-area, zoom and beat changes all end in
            // UpdateView. Tool, play position, edit mode and playback changes have their own
            // handlers.
            BaseController.ChangeAppModelEvent += NoteViewController_ChangeAppModelEvent;
            BaseController.ChangeActiveSingTrackEvent += NoteViewController_ChangeActiveSingTrackEvent;
            EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            // Parameter edits reuse the note-change handler, so they also re-layout the board.
            NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            BaseController.ChangeEditAreaEvent += EditWinController_ChangeEditAreaEvent;
            BaseController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;
            AppController.ChangeToolTypeEvent += AppController_ChangeToolTypeEvent;
            AppController.ChangePlayPosEvent += AppController_ChangePlayPosEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
            
            PreviewMouseDown += EditWinControl_PreviewMouseDown;
            PreviewMouseMove += EditWinControl_PreviewMouseMove;
            SizeChanged += EditWinBoard_SizeChanged;

            // Child boards are initialised after the event wiring. The last two calls apply the
            // current tool cursor and param-mode mask once, so the board matches AppStatus before
            // any change event fires.
            scrollZoomBoard.InitWithMgr(this);
            playTagViewBoard.InitWithOwner(this, true);
            playLineViewInTempoBeat.InitWithOwner(this);
            playRangeFlagBoard.InitWithOwner(this, true);            
            previewContainer.SetPreviewMode();
            SetCursorWithToolType();
            UpdateMaskForParamMode();
        }

        /// <summary>
        /// Blocks note editing while playing. Hit testing is re-enabled first and turned off again
        /// only when IsPlaying reports playback, so each status change leaves it in the right
        /// state.
        /// </summary>
        private void PlayController_ChangePlaybackStatusEvent(object sender, ToolEventArgs e)
        {
            noteBoard.IsHitTestVisible = true;
            if (AppController.Instance.IsPlaying())
            {
                noteBoard.IsHitTestVisible = false;
            }

        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Outside playback, a double-click inside the roller's visible width moves the play
        /// cursor.
        /// </summary>
        private void EditWinBoard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.AppStatus.PlaybackStatus!=PlaybackStatus.Playing)
            {
                Point pos = e.GetPosition(pianoRoller);
                if(pos.X>0 && pos.X<pianoRoller.ActualWidth)
                {
                    // Converts pixel X to a position by dividing by pixels per unit and adding the
                    // scroll offset in units. For example, X 200 at 0.5 px per unit with offset
                    // 1000 gives 1000 + 400 = 1400. The cast truncates the fraction.
                    int playPos = (int)(pos.X / CurrentHorizontalPixPerUnit() + CurrentHorizontalOffsetUnit);
                    AppController.Instance.SetPlayPos(playPos);
                }                
            }
        }

        /// <summary>
        /// Only during playback does the view auto-scroll to follow the cursor. e.Param must be a
        /// boxed double or the cast throws. The previous position is read from
        /// AppStatus.PlayCursorPos, and the play tag board width serves as the visible width.
        /// </summary>
        private void AppController_ChangePlayPosEvent(object sender, ToolEventArgs e)
        {
            if (EditWinController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing)
            {
                double newPlayPos = (double)e.Param;
                double oldPlayPos = AppController.Instance.AppStatus.PlayCursorPos;
                ScrollZoomLogicUtil.ScrollWhenPlayPosChanged(EditWinController.Instance, this, newPlayPos, oldPlayPos,playTagViewBoard.ActualWidth);
            }
        }

        private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            // The visible area in units is the roller's pixel size divided by the new scale. For
            // example, 800 px at 0.5 px per position is 1600 positions, and 400 px at 20 px per
            // key is 20 keys.
            double newPixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            double newKeyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            EditWinController.Instance.SetVisibleAreaSize(pianoRoller.ActualWidth / newPixPerPos, pianoRoller.ActualHeight / newKeyHeightInPix);
            UpdateView();
        }

        // 纵向缩放的时候直接保证中央不动
        private void EditWinBoard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IAppStatus status = EditWinController.Instance.AppStatus;
            // The centre key must be captured before SetVisibleAreaSize changes
            // EditAreaHeightInKey. For example, a height of 20 keys with offset 40 gives centre
            // 50, which the scroll call below puts back in the middle.
            double lastCenterKey = status.EditAreaHeightInKey * 0.5 + status.EditAreaKeyOffset;
            double newPixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            double newKeyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            EditWinController.Instance.SetVisibleAreaSize(pianoRoller.ActualWidth / newPixPerPos, pianoRoller.ActualHeight / newKeyHeightInPix);
            EditWinController.Instance.VerticalScrollToMakeKeyAtCenter(lastCenterKey);
        }

        /// <summary>
        /// The cursor follows the current tool. Tool types not listed leave the existing cursor
        /// unchanged.
        /// </summary>
        private void SetCursorWithToolType()
        {
            switch (AppController.Instance.AppStatus.ToolType)
            {
                case ToolType.Pencil:
                    Cursor = System.Windows.Input.Cursors.Pen;
                    break;
                case ToolType.Arrow:
                    Cursor = System.Windows.Input.Cursors.Arrow;
                    break;
                case ToolType.Line:
                    Cursor = System.Windows.Input.Cursors.Cross;
                    break;
                case ToolType.Eraser:
                    // The eraser cursor comes from an application resource stream, and a new
                    // Cursor is built each time the eraser is selected.
                    System.Windows.Resources.StreamResourceInfo resourceInfo = Application.GetResourceStream(new System.Uri("/Resource/Cursors/eraser_0.cur", System.UriKind.Relative));
                    Cursor = new Cursor(resourceInfo.Stream);
                    break;
                default:
                    break;
            }
        }

        private void AppController_ChangeToolTypeEvent(object sender, ToolEventArgs e)
        {
            SetCursorWithToolType();
        }

        private void EditWinController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Runs in the tunnelling phase, so the drag start is recorded for every button press
        /// before child elements handle it.
        /// </summary>
        private void EditWinControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _scrollWithDragingLogicUtil.SetStartToDragPoint(e);          
        }

        private void EditWinControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (EditWinController.Instance.AppStatus.PlaybackStatus!=PlaybackStatus.Playing)
            {
                // Auto-scroll while dragging happens only when not playing and a drag is under
                // way: a note drag, a play line or play tag drag, or the eraser held with the left
                // button.
                if(
                    noteBoard.IsMouseDown || 
                    playLineViewInTempoBeat.IsLeftMouseDownInPlayLine ||
                    playTagViewBoard.IsLeftMouseDownInPlayTag ||
                    (EditWinController.Instance.AppStatus.ToolType == ToolType.Eraser && MouseHelper.IsMouseLeftBtnPressed)
                    )
                {
                    _scrollWithDragingLogicUtil.DragHorizontally(e);                                      
                    // Only note drags also scroll vertically.
                    if (noteBoard.IsMouseDown)
                    {
                        _scrollWithDragingLogicUtil.DragVertically(e);
                    }
                }
            }

            // 高亮当前位置的钢琴琴键
            Point pos = e.GetPosition(noteBoard);
            // Key highlighting runs on every move, even during playback.
            double keyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            Point posPiano = e.GetPosition(pianoView);
            // Key indices count down from the top visible key. Row 0 in pixels is
            // VisibleTopPianoKeyIndex, and each keyHeightInPix step lower is one key down.
            int key = ToolConstValues.VisibleTopPianoKeyIndex - (int)(pos.Y / keyHeightInPix);
            // Y is taken relative to noteBoard, the scrolled content, so the scroll offset is
            // already included. For example, with 20 px keys and Y 45, (int)2.25 = 2 keys below
            // the top index. The highlight flag is true only while the pointer lies inside
            // pianoView's bounds.
            pianoView.HighLightKey(key, posPiano.X > 0 && posPiano.X < pianoView.ActualWidth && posPiano.Y > 0 && posPiano.Y < pianoView.ActualHeight);
        }
        
        private void EditWinController_ChangeNoteEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void NoteViewController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void NoteViewController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        // 保证notesBoard尺寸基本和音符编辑区一致，view才能在虚拟化滚动的同时保证滚动条的拖拽是正确的。
        // 另外，需要保证noteBoard的尺寸不小于pianoRoller的可视区域，否则会导致不能滚动到尽头的问题（滚动的尽头在MaxOffset而不是Height-viewHeight））
        private void UpdateView()
        {
            // Max keeps the board at least as large as the viewport. For example, 3840 positions
            // at 0.1 px per position is 384 px; with an 800 px roller, the width becomes 800.
            double notesBoardHeight = Math.Max(ToolConstValues.VisiblePianoKeysCount * EditWinController.Instance.GetPianoRollerKeyHeightInPix(), pianoRoller.ActualHeight);
            double notesBoardWidth = Math.Max(EditWinController.Instance.TotalWidthOfPianoRollerInPos() * EditWinController.Instance.GetPianoRollerPixPerPos(), pianoRoller.ActualWidth);
            noteBoard.Height = notesBoardHeight;
            noteBoard.Width = notesBoardWidth;


            double pianoKeyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pianoRollerPixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();

            IAppStatus status = EditWinController.Instance.AppStatus;
            // Offsets stored in units are turned back into pixels. The scroll then raises
            // ScrollChanged, which writes the same offsets back to the controller.
            pianoRoller.ScrollToHorizontalOffset(pianoRollerPixPerPos * status.EditAreaPosOffset);
            pianoRoller.ScrollToVerticalOffset(pianoKeyHeightInPix * status.EditAreaKeyOffset);

            // Child views get the same board size so their layers line up with the notes.
            editParamContainer.UpdateView(notesBoardHeight,notesBoardWidth);
            previewContainer.UpdateView(notesBoardHeight,notesBoardWidth);
            tempoBeatBoard.UpdateView();
            playTagViewBoard.UpdateView();
            playLineViewInTempoBeat.UpdateView();
            playRangeFlagBoard.UpdateView();
            scrollZoomBoard.UpdateView();
        }

        private void PianoRoller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged bubbles up from nested scroll viewers, so only the roller's own scroll
            // updates the shared state.
            if (e.OriginalSource == pianoRoller)
            {
                UpdateViewOnScrollChanged(e);
            }
        }

        /// <summary>
        /// Shared by the roller's scroll and by the parameter container's scroll signal. It divides
        /// pixel offsets by the current scales and stores them; for example, horizontal offset 400
        /// at 0.5 px per position becomes 800.
        /// </summary>
        private void UpdateViewOnScrollChanged(ScrollChangedEventArgs e)
        {
            pianoBgInEditWin.InvalidateVisual();
            
            // 比较省事的处理：直接全部更新
            tempoBeatBoard.UpdateView();


            double pianoKeyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pianoRollerPixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();

            EditWinController.Instance.SetVisibleAreaOffset(e.HorizontalOffset / pianoRollerPixPerPos, e.VerticalOffset / pianoKeyHeightInPix);

            pianoView.InvalidateVisual();
        }

        /// <summary>
        /// Returns true only for the two signals handled here, so the caller can try other
        /// receivers. The anchor-note signal expects data to be a boxed int key and highlights it
        /// with the flag false.
        /// </summary>
        public bool HandleViewSignal(string signalName,object sender,object data)
        {
            if(signalName.Equals(NoteBoard.NoteBoard.ActingAnchorNoteToKey))
            {
                int key = (int)data;
                pianoView.HighLightKey(key,false);
                return true;
            }

            if (signalName.Equals(ParamContainer.PianoRollerScrollChanged))
            {
                UpdateViewOnScrollChanged((ScrollChangedEventArgs)data);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts only NoteView children of noteCanvas, in child order, and returns the one at the
        /// given index. If the index is negative or past the last NoteView, the counter never
        /// reaches 0 at a match and the result is null.
        /// </summary>
        public FrameworkElement GetNoteViewAtIndex(int index)
        {
            FrameworkElement noteView = null;
            foreach (var view in noteBoard.noteCanvas.Children)
            {
                if (view is NoteView noteView1)
                {
                    if (index == 0)
                    {
                        noteView = noteView1;
                        break;
                    }
                    index--;
                }
            }
            return noteView;
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateMaskForParamMode();
        }

        private void UpdateMaskForParamMode()
        {
            // Hidden rather than Collapsed keeps the mask's layout space, and the mask shows only
            // in parameter edit mode.
            maskForParamMode.Visibility = Visibility.Hidden;
            if (EditWinController.Instance.AppStatus.EditMode == EditMode.EditParam)
            {
                maskForParamMode.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Delta is added directly in position units with no scaling or clamping here, and the key
        /// offset is kept unchanged.
        /// </summary>
        public void HorizontalScrollByTouchPad(int delta)
        {
            double newEditAreaPosOffset = EditWinController.Instance.AppStatus.EditAreaPosOffset + delta;
            double newEditAreaKeyOffset = EditWinController.Instance.AppStatus.EditAreaKeyOffset;
            EditWinController.Instance.SetVisibleAreaOffset(newEditAreaPosOffset, newEditAreaKeyOffset);
        }

        // IScrollZoomInfoProvider的接口实现          ===================       
        public int HorizontalZoomLevelCount
        {
            // Zoom level counts equal the lengths of the width and height tables, so valid levels
            // run from 0 to Length - 1.
            get { return ToolConstValues.EditWinQuarterNoteWidthVec.Length; }
        }
        public int VerticalZoomLevelCount
        {
            get { return ToolConstValues.EditWinKeyHeightVec.Length; }
        }
        public Size ContentUnitSizeInTotal
        {
            // Total content size in units: the piano-roll length in positions by the number of
            // visible piano keys.
            get { return new Size()
            {
                Width = EditWinController.Instance.TotalWidthOfPianoRollerInPos(),
                Height = ToolConstValues.VisiblePianoKeysCount,
            }; }
        }
        public int CurrentHorizontalZoomLevel
        {
            get { return EditWinController.Instance.AppStatus.EditWinHorizontalZoomLevel; }
        }
        public int CurrentVerticalZoomLevel
        {
            get { return EditWinController.Instance.AppStatus.EditWinVerticalZoomLevel; }
        }
        public double CurrentHorizontalOffsetUnit
        {
            get { return EditWinController.Instance.AppStatus.EditAreaPosOffset; }
        }
        public double CurrentVerticalOffsetUnit
        {
            get { return EditWinController.Instance.AppStatus.EditAreaKeyOffset; }
        }
        /// <summary>
        /// Pixels per position equal the quarter-note width in pixels at this zoom level divided by
        /// NposPerQuarter. For example, an 80 px quarter note gives 80 / NposPerQuarter. A level
        /// outside the table throws.
        /// </summary>
        public double CurrentHorizontalPixPerUnit()
        {            
            int zoomLevel = CurrentHorizontalZoomLevel;
            const double quarterNotePerPos = 1.0 / ToolConstValues.NposPerQuarter;      // <--这个是4/1920
            return ToolConstValues.EditWinQuarterNoteWidthVec[zoomLevel] * quarterNotePerPos;
        }
        /// <summary>
        /// Vertical scale is the key height in pixels at the current level, so one vertical unit is
        /// one key.
        /// </summary>
        public double CurrentVerticalPixPerUnit()
        {
            int zoomLevel = CurrentVerticalZoomLevel;
            return ToolConstValues.EditWinKeyHeightVec[zoomLevel];
        }
        /// <summary>
        /// Offsets arrive in units and go to the controller unchanged, which then raises the
        /// edit-area change that drives UpdateView.
        /// </summary>
        public void OnScrollOffsetChanged(double hOffsetUnit, double vOffsetUnit)
        {
            DevTool.AssertCallerAndMethods<ScrollZoomBoard.ScrollZoomBoard>();
            EditWinController.Instance.SetVisibleAreaOffset(hOffsetUnit, vOffsetUnit);
        }
        public void OnZoomLevelChanged(int hZoomLevel, int vZoomLevel)
        {
            DevTool.AssertCallerAndMethods<ScrollZoomBoard.ScrollZoomBoard>();
            // Both levels are forwarded, horizontal first and then vertical.
            EditWinController.Instance.SetHorizontalZoomLevel(hZoomLevel);
            EditWinController.Instance.SetVerticalZoomLevel(vZoomLevel);
        }
    }
}
