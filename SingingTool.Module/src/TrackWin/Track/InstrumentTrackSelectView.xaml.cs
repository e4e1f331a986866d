/*
 * Draws and drags the highlighted block that marks one instrument clip on its track. The block's
 * left margin and width come from InstrumentController. They are converted through the shared
 * track-window scroll/zoom provider and recomputed whenever one of several controller events
 * fires. A left-button drag on the block works only while the track is selected: it captures the
 * mouse, reports the pixel distance from the press point on each move, and commits the new offset
 * on release. Track-area changes also resize the inner container and resync the scroll viewer
 * before the block is redrawn.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Module.TrackWin.Track
{
    /// <summary>
    /// 指定伴奏栏的位置和录入的控件
    /// </summary>
    public partial class InstrumentTrackSelectView : UserControl
    {//线程互斥对象
        /// <summary>
        /// Held only around the assignment of _trk in the InstrumentTrack setter.
        /// </summary>
        private readonly Mutex _mutex = new Mutex();
        private IInstrumentTrack _trk;
        /// <summary>
        /// Shared source of the current zoom level and offset. Every pixel conversion in this
        /// control goes through it, so the block uses the same scale as the other track-window
        /// views.
        /// </summary>
        private readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = 
            TrackWinController.Instance.TrackWinScrollZoomInfoProvider;

        private readonly System.Windows.Media.BrushConverter _brushConverter = new System.Windows.Media.BrushConverter();

        /// <summary>
        /// Pointer position at the press, in this control's coordinates. Moves are measured from
        /// here, so each reported offset is the total since the press, not the step since the last
        /// move.
        /// </summary>
        private Point _startPoint;
        private bool _isLeftMouseDown = false;

        /// <summary>
        /// 设置当前显示的伴奏轨道，并刷新选中区域
        /// </summary>
        public IInstrumentTrack InstrumentTrack
        {
            // Only a different track goes through the mutex, but the block is redrawn even when
            // the same track is assigned again.
            set
            {
                //上下文轨道变化
                if (value != _trk)
                {
                    _mutex.WaitOne();
                    _trk = value;
                    _mutex.ReleaseMutex();
                }

                UpdateSelectedAreaView();
            }
        }

        public InstrumentTrackSelectView()
        {
            InitializeComponent();
            AppController.RefreshEvent += AppController_RefreshEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;

            TrackWinController.ChangeTrackAreaEvent += TrackWinController_ChangeTrackAreaEvent;
            TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTrackWinZoomEvent;
            SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;

            InstrumentController.ChangeEditingInstrumentPosOffsetEvent += 
                InstrumentController_ChangeEditingInstrumentOffsetEvent;
            TempoController.TempoChangedEvent += TempoController_TempoChangedEvent;

            selectedArea.MouseLeftButtonDown += SelectedAreaOnMouseLeftButtonDown;
            selectedArea.MouseMove += SelectedAreaOnMouseMove;
            selectedArea.MouseLeftButtonUp += SelectedAreaMouseLeftButtonUp;
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateSelectedAreaView();
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateSelectedAreaView();
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, ToolEventArgs e)
        {
            // The container is sized first, so the scroll offset applied next targets the width
            // for the current zoom; the block is placed last, inside that content.
            UpdateGridContainer();
            UpdateScrollPos();
            UpdateSelectedAreaView();
        }

        private void TrackWinController_ChangeTrackWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (_trk != null)
            {
                // The worker thread only hands UpdateSelectedAreaView back to the UI dispatcher
                // and waits on it. The redraw therefore runs on the UI thread after this handler
                // returns, not inside it.
                Thread thread = new Thread(() => { Dispatcher.Invoke(UpdateSelectedAreaView); });
                thread.Start();
            }
        }

        private void SelectingController_ChangeSelectEvent(object sender, ToolEventArgs e)
        {
            UpdateSelectedAreaView();
        }

        private void InstrumentController_ChangeEditingInstrumentOffsetEvent(object sender, ToolEventArgs e)
        {
            UpdateSelectedAreaView();
        }

        private void TempoController_TempoChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateSelectedAreaView();
        }

        private void SelectedAreaOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //未选中的伴奏不允许移动
            if (_trk == null || !_trk.Selected)
            {
                return;
            }

            // Capture keeps move and release events coming to the block when the pointer leaves it
            // mid-drag, so the release handler below still runs and clears the drag state.
            selectedArea.CaptureMouse();
            _startPoint = e.GetPosition(this);
            _isLeftMouseDown = true;
            e.Handled = true;
        }

        private void SelectedAreaOnMouseMove(object sender, MouseEventArgs e)
        {
            if (_trk == null || !_trk.Selected || !_isLeftMouseDown)
            {
                return;
            }

            var endPoint = e.GetPosition(this);
            // Example: a press at X=100 and a move to X=130 give 30; moving back to X=120 then
            // gives 20. A difference of zero skips the controller call.
            var offsetPix = endPoint.X - _startPoint.X;
            if (offsetPix != 0)
            {
                InstrumentController.Instance.CalcInstrumentMovingDeltaPos(offsetPix,_trk,_scrollZoomInfoProvider);
            }

            e.Handled = true;
        }

        private void SelectedAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores a release whose press was refused above or began outside the block.
            if (!_isLeftMouseDown)
            {
                return;
            }

            // The offset is committed only on release, and only while the clip is still selected.
            if (_trk != null && _trk.Selected)
            {
                InstrumentController.Instance.UpdateInstrumentTrackOffset();
            }
            // Drag state and capture are cleared even if the track lost its selection mid-drag; in
            // that case no offset is committed.
            _isLeftMouseDown = false;
            selectedArea.ReleaseMouseCapture();

            e.Handled = true;
        }

        /// <summary>
        /// 更新selectedArea的位置和宽度
        /// </summary>
        private void UpdateSelectedAreaView()
        {
            if (_trk == null)
            {
                return;
            }

            //水平方向设置
            selectedArea.HorizontalAlignment = HorizontalAlignment.Left;
            // Left alignment makes Margin.Left an absolute pixel position from the content's left
            // edge.
            double left = InstrumentController.Instance.CalcLeftInPix(_trk, _scrollZoomInfoProvider);
            selectedArea.Margin = new Thickness(left, 0, 0, 0);
            selectedArea.Width = InstrumentController.Instance.CalcWidthInPix(_trk, _scrollZoomInfoProvider);
            selectedArea.Background = _trk.Selected?
                TrackWinStyleHelper.InstTrkBgColor_Selected:TrackWinStyleHelper.InstTrkBgColor_Normal;
            // A selected clip gets a border brush parsed from a fixed color string. Otherwise the
            // border is transparent, which leaves its thickness, and so the block's size,
            // unchanged.
            selectedArea.BorderBrush = _trk.Selected ? (System.Windows.Media.Brush)_brushConverter.ConvertFromString("#FF646464") : System.Windows.Media.Brushes.Transparent;
        }

        /// <summary>
        /// 更新滚动条位置
        /// </summary>
        private void UpdateScrollPos()
        {
            if (_trk == null)
            {
                return;
            }

            var zoomInfo = _scrollZoomInfoProvider;
            //水平方向滚动
            var pixelPerPos = zoomInfo.CurrentHorizontalPixPerUnit();
            // Converts the offset in positions to pixels. For example, 2 px per position at offset
            // 500 scrolls to 1000 px.
            scrollViewer.ScrollToHorizontalOffset(pixelPerPos * zoomInfo.CurrentHorizontalOffsetUnit);
        }

        private void UpdateGridContainer()
        {
            if (_trk == null)
            {
                return;
            }

            //垂直方向始终保持Fit，水平方向根据缩放计算新的宽度，不使用自动布局，放到Resize时计算
            container.Height = ActualHeight;
            // Width is pixels per position times the longest track length, e.g. 2 × 4000 = 8000
            // px. Height simply follows this control's rendered height.
            container.Width = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit() * TrackWinController.Instance.MaxTrackLengthInPos;
        }
    }
}
