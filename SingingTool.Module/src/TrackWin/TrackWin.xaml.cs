/*
 * Hosts the track window. It wires the scroll/zoom board and three scroll grids to the shared
 * track-window provider. It keeps the board, the left track-list scroller and the play tag, range
 * and line views in step by refreshing them on controller events. Scroll and zoom input on the
 * board goes through TrackWinScrollManager to TrackWinController, whose events then drive those
 * refreshes. During playback the view auto-scrolls as the play position moves; dragging from the
 * play line or play tag scrolls horizontally; right-clicks build a menu that inserts a singing
 * track or an instrument track.
 */
using SingingTool.Controller;
using SingingTool.Controller.ViewModel;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Module.Common;
using SingingTool.Module.Play;
using SingingTool.Module.Singer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Module.TrackWin
{
    /// <summary>
    /// TrackWin.xaml 的交互逻辑
    /// </summary>
    public partial class TrackWin : UserControl, ITouchPadInputHandler
    {
        /// <summary>
        /// Records the press point and turns later mouse moves into horizontal scrolling. It is
        /// driven only while the play line or play tag reports its left button down.
        /// </summary>
        private ScrollWithDragingLogicUtil _scrollWithDragLogicUtil;

        //滚动和缩放的管理类
        private TrackWinScrollManager scrollManager = new TrackWinScrollManager();

        //用于playview与其他角色模块的信息传递和接口统一
        private PlayViewOwnerInTrackWin playViewOwnerInTrackWin = new PlayViewOwnerInTrackWin();

        /// <summary>
        /// Per-instance routed commands; ShowMenu binds them again on every menu it builds.
        /// </summary>
        private RoutedCommand InsertSingingTrackCmd = new RoutedCommand();
        private RoutedCommand InsertInstrumentCmd = new RoutedCommand();

        public TrackWin()
        {
            InitializeComponent();
            TrackScrollZoomBoard.InitWithMgr(scrollManager);
            // The three grids share one provider and controller and differ only in the two flags
            // passed.
            actingScrollZoomGrid.Init(TrackWinController.Instance.TrackWinScrollZoomInfoProvider,
                TrackWinController.Instance, true, true);
            scrollGridAtLeft.Init(TrackWinController.Instance.TrackWinScrollZoomInfoProvider, 
                TrackWinController.Instance, false, true);
            actingScrollZoomGridForTimeLine.Init(TrackWinController.Instance.TrackWinScrollZoomInfoProvider,
                TrackWinController.Instance, false, false);
            SizeChanged += TrackWinSizeChanged;
            AppController.ChangePlayPosEvent += AppController_ChangePlayPosEvent;
            TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTackWinZoomLevelEvent;
            TrackWinController.ChangeTrackAreaEvent += TrackWinController_ChangeTrackAreaEvent;
            TrackWinController.Instance.TrackWinViewModelData.PropertyChanged +=
                TrackWinViewModelData_PropertyChanged;
            EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;

            //音高线上的音符，修改了参数后也会影响演唱轨的效果
            NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            BaseController.ChangeAppModelEvent += AppController_ChangeAppModelEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;
            TrackWinController.ChangeTrackEvent += TrackWinController_ChangeTrackEvent;

            //初始化playview
            playTagViewBoard.InitWithOwner(playViewOwnerInTrackWin, false);
            playRangeFlagBoard.InitWithOwner(playViewOwnerInTrackWin, false);
            playLineView.InitWithOwner(playViewOwnerInTrackWin);

            //鼠标右键菜单控制
            TrackContentContainer.MouseRightButtonDown += TrackContentContainer_MouseRightButtonDown;
            scrollGridAtLeft.MouseRightButtonDown += ScrollGridAtLeft_MouseRightButtonDown;

            _scrollWithDragLogicUtil =
                new ScrollWithDragingLogicUtil(TrackWinController.Instance, 
                    TrackWinController.Instance.TrackWinScrollZoomInfoProvider, playTagViewBoard, null);

            // Preview events tunnel down from this control, so the drag start point is recorded
            // before child views such as the play tag handle the press.
            PreviewMouseLeftButtonDown += TrackWin_PreviewMouseLeftButtonDown;
            PreviewMouseMove += TrackWin_PreviewMouseMove;
        }

        private void ScrollGridAtLeft_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //增加OriginalSource过滤是因为右键菜单不能创建在具有跳转功能的滚动条等tag涂抹面板上
            if (e.OriginalSource == scrollGridAtLeft)
            {
                ShowMenu(scrollGridAtLeft);
            }
            else
            {
                // Clearing the menu means a right-click that lands on a child element, such as a
                // scroll bar or tag panel, shows no menu.
                scrollGridAtLeft.ContextMenu = null;
            }
            // Marking the event handled stops the right-click from bubbling further up.
            e.Handled = true;
        }

        private void TrackContentContainer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowMenu(TrackContentContainer);
            e.Handled = true;
        }

        private void TrackWinController_ChangeTrackEvent(object sender, ToolEventArgs e)
        {
            TrackScrollZoomBoard.UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            TrackScrollZoomBoard.UpdateView();
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, ToolEventArgs e)
        {
            TrackScrollZoomBoard.UpdateView();
            // A zoom or area change also moves the vertical offset, so the left track list is
            // scrolled to match the track rows.
            UpdateTrackListControlPanelScroller();
            playTagViewBoard.UpdateView();
            playLineView.UpdateView();
            playRangeFlagBoard.UpdateView();
        }

        private void AppController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            TrackScrollZoomBoard.UpdateView();
        }

        private void EditWinController_ChangeNoteEvent(object sender, ToolEventArgs e)
        {
            //音符数据修改后刷新TrackWin
            TrackScrollZoomBoard.UpdateView();
        }

        private void TrackWin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _scrollWithDragLogicUtil.SetStartToDragPoint(e);
        }

        private void TrackWin_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Only drags that began on the play line or play tag scroll the view; other presses
            // leave the position alone.
            if (playLineView.IsLeftMouseDownInPlayLine || playTagViewBoard.IsLeftMouseDownInPlayTag)
            {
                _scrollWithDragLogicUtil.DragHorizontally(e);
            }
        }

        /// <summary>
        /// Every property change refreshes the play views, whichever property name is reported.
        /// </summary>
        private void TrackWinViewModelData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //使用TrackWinAreaPosOffset,TrackWinAreaCHOffset两个属性的改变都会导致trkWinView的改变
            playTagViewBoard.UpdateView();
            playLineView.UpdateView();
            playRangeFlagBoard.UpdateView();
        }

        private void TrackWinController_ChangeTackWinZoomLevelEvent(object sender, ToolEventArgs e)
        {
            TrackScrollZoomBoard.UpdateView();
            UpdateTrackListControlPanelScroller();
            playTagViewBoard.UpdateView();
            playLineView.UpdateView();
            playRangeFlagBoard.UpdateView();
        }

        private void AppController_ChangePlayPosEvent(object sender, ToolEventArgs e)
        {
            // Only the Playing state moves the view; position changes at other times leave
            // scrolling untouched.
            if (TrackWinController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing)
            {
                //播放状态下视图区自动滚动调整
                var newPlayPos = (double)e.Param;
                // The new position comes from the event and the old one from AppStatus. The play
                // tag board's width is passed as the visible width that ScrollWhenPlayPosChanged
                // works against.
                double oldPlayPos = AppController.Instance.AppStatus.PlayCursorPos;
                ScrollZoomLogicUtil.ScrollWhenPlayPosChanged(TrackWinController.Instance, playViewOwnerInTrackWin,
                    newPlayPos,oldPlayPos,playTagViewBoard.ActualWidth);
            }
        }

        private void TrackWinSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //大小改变后刷新整体大小
            TrackScrollZoomBoard.UpdateView();
        }

        private void ShowMenu(FrameworkElement menuContainer)
        {
            // While playing, any existing menu is removed and no new one is built.
            if (AppController.Instance.IsPlaying())
            {
                //演唱状态下不显示任何菜单
                menuContainer.ContextMenu = null;
                return;
            }

            // A new menu with its own command bindings is built on each right-click, so both
            // CanExecute handlers are checked against the state at that moment.
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(new MenuItem { Header = "插入演唱轨", Command = InsertSingingTrackCmd });
            menu.Items.Add(new MenuItem { Header = "插入伴奏", Command = InsertInstrumentCmd });
            menu.CommandBindings.Add(new CommandBinding(InsertSingingTrackCmd, InsertSingingTrackCmd_Executed, InsertSingingTrackCmd_CanExecute));
            menu.CommandBindings.Add(new CommandBinding(InsertInstrumentCmd, InsertInstrumentCmd_Executed, InsertInstrumentCmd_CanExecute));
            menuContainer.ContextMenu = menu;
        }

        private void InsertSingingTrackCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Allowed only when stopped and in note edit mode.
            e.CanExecute = !AppController.Instance.IsPlaying()
                           && AppController.Instance.AppStatus.EditMode == EditMode.EditNote;
        }

        private void InsertSingingTrackCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Stays null if the dialog closes with no singer chosen; AddSingingTrack is then
            // called with null.
            string aiSingerId = null;

            //未设置缺省演唱者时，打开选择器：
            if (string.IsNullOrEmpty(AppController.Instance.AppConfig.DefaultAISingerId))
            {
                AISingerSelectDialog selector = new AISingerSelectDialog(null)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // ShowDialog blocks until the dialog closes, so the selection below is read only
                // after the user is done.
                selector.ShowDialog();

                AISingerSelectViewModel viewModel = selector.DataContext as AISingerSelectViewModel;
                if (viewModel.SelectedSinger != null)
                {
                    aiSingerId = viewModel.SelectedSinger.Id;
                }
            }
            else
            {
                aiSingerId = AppController.Instance.AppConfig.DefaultAISingerId;
            }

            TrackWinController.Instance.AddSingingTrack(aiSingerId);
            e.Handled = true;
        }

        private void InsertInstrumentCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same rule as for inserting a singing track: stopped and in note edit mode.
            e.CanExecute = !AppController.Instance.IsPlaying()
                           && AppController.Instance.AppStatus.EditMode == EditMode.EditNote;
        }

        private void InsertInstrumentCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TrackWinController.Instance.AddInstrumentTrack();
            e.Handled = true;
        }

        /// <summary>
        /// 滚动左侧菜单区滚动条到指定的垂直方向的绝对位置
        /// </summary>
        private void UpdateTrackListControlPanelScroller()
        {
            var zoomInfo = TrackWinController.Instance.TrackWinScrollZoomInfoProvider;
            var vPixelPerChannel = zoomInfo.CurrentVerticalPixPerUnit();
            var channelOffset = zoomInfo.CurrentVerticalOffsetUnit;
            // For example, 40 px per channel at channel offset 3 scrolls the left list to 120 px,
            // the same position as the track rows.
            TrackListControlPanelScroller.ScrollToVerticalOffset(vPixelPerChannel * channelOffset);
        }


        /// <summary>
        /// The delta is added in position units with no zoom scaling: offset 1000 with delta -120
        /// gives 880. The channel offset is passed back unchanged.
        /// </summary>
        public void HorizontalScrollByTouchPad(int delta)
        {
            //在轨道区直接按横向处理
            double newPosOffset = TrackWinController.Instance.AppStatus.TrackAreaPosOffset + delta;
            double channelOffset = TrackWinController.Instance.AppStatus.TrackAreaChannelOffset;

            TrackWinController.Instance.SetVisibleAreaOffset(newPosOffset, channelOffset);
        }

    }
}
