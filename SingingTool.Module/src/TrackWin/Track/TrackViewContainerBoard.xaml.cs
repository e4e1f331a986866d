/*
 * Hosts the scrollable list of track rows and reuses TrackViewContainer instances through a
 * ReusableViewMgr that gets this board as its provider. Most controller events, as well as loading
 * and resizing, run UpdatView. It sizes the content grid to one row per track, reports the visible
 * area in units to the controller, shows containers for the model's track list, then scrolls and
 * lays them out again. Track-area changes only scroll and lay out again. Each row is placed by a
 * top margin equal to its track index times the vertical pixels per unit, and mouse-press signals
 * from rows become track selection.
 */
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.TrackWin.Track
{
    /// <summary>
    /// TrackViewContainerBoard.xaml 的交互逻辑
    /// </summary>
    public partial class TrackViewContainerBoard : UserControl, IReusableViewProvider<TrackViewContainer>, IViewSignalReceiver
    {
        /// <summary>
        /// Receives this board as its IReusableViewProvider; the provider members below supply new
        /// views, their layout, their refresh and the host panel.
        /// </summary>
        private ReusableViewMgr<TrackViewContainer> _reusableTrackContainerViewMgr;

        public ScrollViewer TrackListScrollViewer
        {
            get
            {
                return scrollViewer;
            }
        }

        public TrackViewContainerBoard()
        {
            InitializeComponent();

            _reusableTrackContainerViewMgr = new ReusableViewMgr<TrackViewContainer>(this);

            TrackWinController.ChangeTrackEvent += new EventHandler<ToolEventArgs>(TrackWinController_ChangeTrackEvent);
            BaseController.ChangeAppModelEvent += new EventHandler<ToolEventArgs>(BaseController_ChangeAppModelEvent);
            // Track-area changes go only to UpdateScrollZoom, while every other subscribed event
            // rebuilds through UpdatView.
            TrackWinController.ChangeTrackAreaEvent += new EventHandler<ToolEventArgs>(TrackWinController_ChangeTrackAreaEvent);
            TrackWinController.ChangeTrackWinZoomEvent += new EventHandler<ToolEventArgs>(TrackWinController_ChangeTrackWinZoomEvent);
            AppController.RefreshEvent += new EventHandler<ToolEventArgs>(AppController_RefreshEvent);
            TrackWinController.ChangeSingingTrackAISingerEvent += TrackWinController_ChangeSingingTrackAISingerEvent;



            this.SizeChanged += TrackViewContainerBoard_SizeChanged;

            this.Loaded += new RoutedEventHandler(TrackViewContainerBoard_Loaded);
        }

        private void TrackWinController_ChangeSingingTrackAISingerEvent(object sender, ToolEventArgs e)
        {
            UpdatView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdatView();
        }

        private void TrackViewContainerBoard_Loaded(object sender, RoutedEventArgs e)
        {
            UpdatView();
        }

        private void TrackViewContainerBoard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatView();
        }

        private void UpdateContainerSize()
        {
            double ppu_v = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            containerGrid.Width = this.ActualWidth;
            // Example: 5 tracks at 60 px per vertical unit give a 300 px tall grid.
            containerGrid.Height = TrackWinController.Instance.AppModel.ReadOnlyTrackList.Count * ppu_v;
        }

        private void UpdateVisibleTrackArea()
        {
            IScrollZoomInfoProvider zoomInfoProvider = TrackWinController.Instance.TrackWinScrollZoomInfoProvider;
            double ppu_h = zoomInfoProvider.CurrentHorizontalPixPerUnit();
            double ppu_v = zoomInfoProvider.CurrentVerticalPixPerUnit();
            // Example: a board 800 by 300 px at 20 px per horizontal unit and 60 px per vertical
            // unit reports a visible area of 40 by 5 units.
            TrackWinController.Instance.SetVisibleAreaSize(this.ActualWidth / ppu_h, this.ActualHeight / ppu_v);
        }

        private void TrackWinController_ChangeTrackWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdatView();
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateScrollZoom();
        }

        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            UpdatView();
        }

        private void TrackWinController_ChangeTrackEvent(object sender, ToolEventArgs e)
        {
            UpdatView();
        }

        /// <summary>
        /// 重新布局
        /// </summary>
        private void UpdatView()
        {
            // The grid size and visible area are updated before ShowViews and scrolling, so the
            // later steps work with the current size and zoom.
            UpdateContainerSize();
            UpdateVisibleTrackArea();

            _reusableTrackContainerViewMgr.ShowViews(TrackWinController.Instance.AppModel.ReadOnlyTrackList);
            UpdateScrollZoom();
        }

        private void UpdateScrollZoom()
        {
            var zoomInfoProvider = TrackWinController.Instance.TrackWinScrollZoomInfoProvider;
            double ppu_v = zoomInfoProvider.CurrentVerticalPixPerUnit();

            // Example: an offset of 1.5 units at 60 px per unit scrolls to 90 px.
            scrollViewer.ScrollToVerticalOffset(ppu_v * zoomInfoProvider.CurrentVerticalOffsetUnit);

            _reusableTrackContainerViewMgr.LayoutInUseViews();
        }

        public TrackViewContainer BuildReusableView()
        {
            // New containers start unbound and get their track through BindingData and
            // OnBindingData.
            return new TrackViewContainer();
        }

        public void LayoutReusableView(TrackViewContainer view)
        {
            double ppu_v = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            // Each row is one vertical unit tall and as wide as the board.
            view.Height = ppu_v;
            view.Width = this.ActualWidth;

            ITrack track = view.BindingData as ITrack;
            view.VerticalAlignment = VerticalAlignment.Top;
            // Rows are stacked in the grid by top margin; for example, track index 2 at 60 px per
            // unit sits 120 px down.
            view.Margin = new Thickness(0, ppu_v * TrackWinController.Instance.GetIndexOfTrack(track), 0, 0);
        }

        public void UpdateReusableView(TrackViewContainer view)
        {
            // Refreshes the container's views from its bound track.
            view.UpdateView();
        }

        public Panel ViewContainer()
        {
            return containerGrid;
        }

        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            if (signalName.Equals(TrackViewContainer.PreviewLeftMouseDown))
            {
                // This assumes the signal's sender is a TrackViewContainer.
                ITrack track = (sender as TrackViewContainer).BindingData as ITrack;
                // With Ctrl held, SelectTrack is called with false on every press. Otherwise it is
                // called with true only for an unselected track, so pressing an already selected
                // track leaves the selection unchanged.
                if (Helper.KeyboardHelper.IsCtrlDown)
                {
                    SelectingController.Instance.SelectTrack(track, false);
                }
                else
                {
                    if (!track.Selected)
                    {
                        SelectingController.Instance.SelectTrack(track, true);
                    }
                }
                // Returns true only for the preview mouse-down signal; any other signal name
                // returns false.
                return true;
            }
            return false;
        }
    }
}
