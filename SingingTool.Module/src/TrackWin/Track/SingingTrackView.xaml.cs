/*
 * Shows a singing track's notes as small blocks on a canvas scaled by the track window's zoom,
 * plus a draggable frame that marks the note editor's visible area on the active track. Controller
 * events call UpdateCanvas, UpdateNotes, UpdateVisibleAreaInActiveTrack and UpdateScrollPos, which
 * all do nothing until a track is set. The note blocks come from a ReusableViewMgr that calls back
 * into the IReusableViewProvider members here to build, place and colour them inside the canvas.
 * Vertical placement divides the view's height by VisiblePianoKeysCount, and horizontal placement
 * multiplies position units by the zoom provider's pixels per unit.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Module.TrackWin.Track
{
    public partial class SingingTrackView : UserControl, IReusableViewProvider<NoteInTrackView>
    {
        /// <summary>
        /// Converts the singer theme colour string for the edit frame's border, once per call to
        /// UpdateVisibleAreaInActiveTrack.
        /// </summary>
        BrushConverter _brushConverter = new BrushConverter();
        /// <summary>
        /// Created with this view as its provider, so its callbacks use this view's zoom, height
        /// and canvas.
        /// </summary>
        ReusableViewMgr<NoteInTrackView> _reusableNoteViewMgr;

        /// <summary>
        /// True only between a press on the edit frame and its release. Mouse capture keeps move
        /// and up events coming while the pointer is outside the frame.
        /// </summary>
        bool _isMouseDownInEditArea = false;
        /// <summary>
        /// Press point in canvas coordinates; each move measures the total displacement from here.
        /// </summary>
        Point _draggingStartPoint;

        /// <summary>
        /// Edit-area offsets at the press, in position units and in keys; the drag adds its
        /// displacement to these.
        /// </summary>
        double _startEditAreaPosOffset;
        double _startEditAreaKeyOffset;

        double _prevPointX;

        /// <summary>
        /// Stays null until SingingTrack is set; every update method skips its work while it is
        /// null.
        /// </summary>
        ISingingTrack _singingTrack;


        public SingingTrackView()
        {
            InitializeComponent();
            
            _reusableNoteViewMgr = new ReusableViewMgr<NoteInTrackView>(this);

            EditWinController.ChangeEditAreaEvent += EditWinController_ChangeEditAreaEvent;
            // Note edits and note parameter changes share one handler, which resizes the canvas
            // and then rebuilds the note blocks.
            EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            TrackWinController.ChangeTrackAreaEvent += TrackWinController_ChangeTrackAreaEvent;
            TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTrackWinZoomEvent;
            TrackWinController.ChangeSingingTrackAISingerEvent += TrackWinController_ChangeSingingTrackAISingerEvent;

            // Refreshes and beat changes rebuild the note blocks without resizing the canvas.
            AppController.RefreshEvent += AppController_RefreshEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;

            // These three handlers form one drag of the edit frame: press records the start, move
            // sets the offset, release ends it.
            editAreaInActiveTrack.MouseLeftButtonDown += VisibleAreaInActiveTrack_MouseLeftButtonDown;
            editAreaInActiveTrack.MouseMove += VisibleAreaInActiveTrack_MouseMove;
            editAreaInActiveTrack.MouseLeftButtonUp += VisibleAreaInActiveTrack_MouseLeftButtonUp;

            this.MouseDoubleClick += SingingTrackView_MouseDoubleClick;
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateNotes();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateNotes();
        }

        private void TrackWinController_ChangeSingingTrackAISingerEvent(object sender, ToolEventArgs e)
        {
            // A singer change refreshes the blocks already shown instead of rebuilding them from
            // the note list.
            _reusableNoteViewMgr.UpdateInUseViews();
        }

        private void SingingTrackView_MouseDoubleClick(object sender, MouseButtonEventArgs e) // 双击轨道时进入编辑状态
        {
            Point mousePos = e.GetPosition(canvas);
            var horiPixPerUnit = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double actTrackHeight = this.ActualHeight;
            int visibleKeyCount = ToolConstValues.VisiblePianoKeysCount;
            // For example, a 180-pixel track showing 60 keys gives 3 pixels per key.
            var vertPixPerUnit = actTrackHeight / visibleKeyCount;

            // Converts the click to position and key units, then centres the note editor's visible
            // area on that point.
            double posOffset = mousePos.X / horiPixPerUnit;
            double keyOffset = mousePos.Y / vertPixPerUnit;

            // The track is made active first, so the offset set below applies to this track's
            // editor.
            TrackWinController.Instance.ChangeActiveTrack(_singingTrack);

            var appStatus = TrackWinController.Instance.AppStatus;
            // For example, a click at position 1000 with an edit area 1920 units wide gives a
            // position offset of 1000 - 960 = 40.
            EditWinController.Instance.SetVisibleAreaOffset(
                posOffset - appStatus.EditAreaWidthInPos * 0.5 - 0,
                keyOffset - appStatus.EditAreaHeightInKey * 0.5 - 0);
            // Marking the event handled keeps the double-click from also reaching parent elements.
            e.Handled = true;
        }

        private void VisibleAreaInActiveTrack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) // 释放音轨选框鼠标
        {
            if (_isMouseDownInEditArea)
            {
                // Ends the capture taken on press, so other elements receive mouse input again.
                editAreaInActiveTrack.ReleaseMouseCapture();
                _isMouseDownInEditArea = false;
                e.Handled = true;
            }
        }

        private void VisibleAreaInActiveTrack_MouseMove(object sender, MouseEventArgs e) // 拖动音轨选框鼠标
        {
            if (_isMouseDownInEditArea)
            {
                Point mousePos = e.GetPosition(canvas);
                var horiPixPerUnit = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                double actTrackHeight = this.ActualHeight;
                int visibleKeyCount = ToolConstValues.VisiblePianoKeysCount;
                var vertPixPerUnit = actTrackHeight / visibleKeyCount;

                // The offset comes from the total movement since the press, added to the frame's
                // offset at the press. Rounding does not pile up across moves.
                double dispX = (mousePos.X - _draggingStartPoint.X) / horiPixPerUnit;
                double dispY = (mousePos.Y - _draggingStartPoint.Y) / vertPixPerUnit;

                // For example, dragging 30 pixels right at 0.1 pixels per unit adds 300 position
                // units to the start offset.
                EditWinController.Instance.SetVisibleAreaOffset(
                    _startEditAreaPosOffset + dispX,
                    _startEditAreaKeyOffset + dispY);
                e.Handled = true;
            }
        }

        private void VisibleAreaInActiveTrack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) // 开始拖动音轨选框鼠标
        {
            _isMouseDownInEditArea = true;

            // The starting offsets are read before capture, so the whole drag measures from the
            // frame's place at the press.
            var appStatus = AppController.Instance.AppStatus;
            _startEditAreaPosOffset = appStatus.EditAreaPosOffset;
            _startEditAreaKeyOffset = appStatus.EditAreaKeyOffset;

            _draggingStartPoint = e.GetPosition(canvas);
            _prevPointX = _draggingStartPoint.X;

            // Capture keeps move and up events coming to the frame while the pointer leaves it.
            editAreaInActiveTrack.CaptureMouse();

            e.Handled = true;
        }

        private void TrackWinController_ChangeTrackWinZoomEvent(object sender, ToolEventArgs e)
        {
            // The update is posted back to the UI thread from a new thread, so it runs after the
            // current zoom handlers. By then the track length has been set.
            if (_singingTrack != null)
            {
                // 异步，因为要让轨道长度先设对
                new Thread(() =>
                {
                    Dispatcher.Invoke(() =>
                    {
                        UpdateCanvas();
                        _reusableNoteViewMgr.LayoutInUseViews();
                        UpdateVisibleAreaInActiveTrack();
                    });
                }).Start();
            }
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, ToolEventArgs e)
        {
            // The canvas is resized before scrolling, so the scroll offset falls inside the new
            // width.
            UpdateCanvas();
            UpdateScrollPos();
        }

        private void EditWinController_ChangeNoteEvent(object sender, ToolEventArgs e)
        {
            // The canvas is resized before the notes are redrawn, because its width depends on
            // MaxTrackLengthInPos.
            UpdateCanvas();
            UpdateNotes();
        }

        private void EditWinController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateVisibleAreaInActiveTrack();
        }




        #region IReusableViewProvider Impl

        public NoteInTrackView BuildReusableView()
        {
            return new NoteInTrackView();
        }

        public void LayoutReusableView(NoteInTrackView view)
        {
            var horiPixPerUnit = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double actTrackHeight = this.ActualHeight;
            int visibleKeyCount = ToolConstValues.VisiblePianoKeysCount;

            // 确保音符可见
            double keyHeightInPixel = Math.Max(1, actTrackHeight / visibleKeyCount);

            // The cast expects each bound view to carry an INote.
            var noteData = view.BindingData as INote;

            // Width and left edge are the note's length and start in position units times pixels
            // per unit.
            view.Width = horiPixPerUnit * noteData.WidthPos;
            view.Height = keyHeightInPixel; // 音高决定高度，不是180/keyCount.
            view.SetValue(
                Canvas.LeftProperty,
                horiPixPerUnit * noteData.StartPos
                );
            // Top uses the unclamped key height; for example, top key index 83, note key 80 and 3
            // pixels per key put the note 9 pixels down.
            view.SetValue(
                Canvas.TopProperty,
                actTrackHeight / visibleKeyCount * (ToolConstValues.VisibleTopPianoKeyIndex - noteData.KeyIndex)
                );
        }

        public void UpdateReusableView(NoteInTrackView view)
        {
            // Reads the field once, so the null check and the colour lookup see the same track.
            var track = _singingTrack;
            if (track != null)
            {
                string colorCode = TrackWinController.Instance.GetSingerThemeColorCode(track);
                view.UpdateThemeColor(colorCode);
            }
        }

        /// <summary>
        /// This canvas also holds the edit frame, so its child count sets the frame's z-index.
        /// </summary>
        public Panel ViewContainer()
        {
            return canvas;
        }

        #endregion IReusableViewProvider Impl



        public ISingingTrack SingingTrack
        {
            set
            {
                _singingTrack = value;

                // Waits 50 ms on the UI thread before the first layout, so ActualHeight and the
                // zoom provider are likely ready. Nothing waits on this, so a quick second set can
                // interleave.
                new Thread(() =>
                {
                    Dispatcher.InvokeAsync(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(50);
                        UpdateCanvas();
                        UpdateNotes();
                        UpdateVisibleAreaInActiveTrack();
                        UpdateScrollPos();
                    });
                }).Start();
            }
        }

        void UpdateCanvas()
        {
            if (_singingTrack != null)
            {
                // Canvas height follows the view's own height, so key rows stay in step with the
                // note layout.
                canvas.Height = this.ActualHeight;

                // Canvas width covers the longest track at the current zoom, so the hidden
                // scrollbar can reach any horizontal offset.
                canvas.Width
                    = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit()
                    * TrackWinController.Instance.MaxTrackLengthInPos;
            }
        }

        void UpdateScrollPos()
        {
            if (_singingTrack != null)
            {
                var horiPixPerUnit = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                // Converts the provider's offset from position units to pixels, so this view
                // scrolls to the track window's current horizontal offset.
                scrollViewer.ScrollToHorizontalOffset(
                    horiPixPerUnit * TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalOffsetUnit
                );
            }
        }

        void UpdateNotes()
        {
            if (_singingTrack != null)
            {
                if (_singingTrack.ReadOnlyNoteList.Count > 0)
                {
                    // An empty note list clears every block instead of passing an empty list to
                    // ShowViews.
                    _reusableNoteViewMgr.ShowViews(_singingTrack.ReadOnlyNoteList);
                }
                else
                {
                    _reusableNoteViewMgr.ClearAllViews();
                }
            }

            // edit area置顶
            Panel.SetZIndex(editAreaInActiveTrack, canvas.Children.Count);
        }

        public void UpdateVisibleAreaInActiveTrack()
        {
            if (_singingTrack != null)
            {
                // Hidden rather than collapsed, and shown only on the active singing track.
                editAreaInActiveTrack.Visibility = Visibility.Hidden;

                if (TrackWinController.Instance.IsActiveSingingTrack(_singingTrack))
                {
                    editAreaInActiveTrack.Visibility = Visibility.Visible;

                    double actTrackHeight = this.ActualHeight;
                    int visibleKeyCount = ToolConstValues.VisiblePianoKeysCount;

                    var appStatus = AppController.Instance.AppStatus;
                    // For example, an edit area 24 keys tall at 3 pixels per key gives a 72-pixel
                    // frame.
                    double yHeight = actTrackHeight / visibleKeyCount * appStatus.EditAreaHeightInKey;

                    var horiPixPerUnit = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                    double xWidth = horiPixPerUnit * appStatus.EditAreaWidthInPos;

                    editAreaInActiveTrack.Width = xWidth;
                    editAreaInActiveTrack.Height = yHeight;

                    // Frame position uses the same scales as the notes, so it lines up with the
                    // blocks it covers.
                    editAreaInActiveTrack.SetValue(
                        Canvas.LeftProperty,
                        horiPixPerUnit * appStatus.EditAreaPosOffset);
                    editAreaInActiveTrack.SetValue(
                        Canvas.TopProperty,
                        actTrackHeight / visibleKeyCount * appStatus.EditAreaKeyOffset);

                    string colorCode = TrackWinController.Instance.GetSingerThemeColorCode(_singingTrack);
                    // The border takes the same theme colour as this track's note blocks.
                    editAreaInActiveTrack.BorderBrush = _brushConverter.ConvertFromString(colorCode) as Brush;
                }
            }
        }

    }
}
