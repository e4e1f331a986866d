/*
 * Overlay on the pitch edit area that is shown only in parameter editing of pitch with
 * vibrato-preview input and IsPreviewMode false; every mode, zoom, edit-area, refresh or
 * editing-vibrato event re-runs that check and the layout. Mouse drags on its parts call
 * VibratoParamController: the background moves the whole vibrato range, the head and tail bars
 * shift its start or end, the top node steps amplitude and the bottom node steps frequency. All
 * drags share one start point and pressed flag, with mouse capture keeping moves coming to the
 * pressed element. OK commits the controller's editing vibrato to the notes; OK and Cancel both
 * switch to vibrato select input, which hides the board.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato {
    /// <summary>
    /// 颤音编辑预览板
    /// </summary>
    public partial class VibratoEditingPreviewBoard : UserControl {
        /// <summary>
        /// Setting this to true keeps the board hidden, but it is only read by UpdateView, so it
        /// takes effect on the next handled event.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        /// <summary>
        /// Converts between pixels and edit units for both the drag offsets and the layout.
        /// </summary>
        readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public VibratoEditingPreviewBoard() {
            InitializeComponent();
            //状态变更
            //修改编辑模式事件
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            //刷新事件
            AppController.RefreshEvent += AppController_RefreshEvent;
            //操作窗口变化
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            //改变当前编辑中颤音事件
            VibratoParamController.ChangeEditingVibratoEvent += VibratoParamController_ChangeEditingVibratoEvent;

            //左右裁剪拉框区的拖动事件
            headBar.MouseLeftButtonDown += LeftDragArea_MouseLeftButtonDown;
            headBar.MouseMove += LeftDragArea_MouseMove;
            headBar.MouseLeftButtonUp += LeftDragArea_MouseLeftButtonUp;
            tailBar.MouseLeftButtonDown += LeftDragArea_MouseLeftButtonDown;
            tailBar.MouseMove += LeftDragArea_MouseMove;
            tailBar.MouseLeftButtonUp += LeftDragArea_MouseLeftButtonUp;

            //顶部/底部按钮的拖动事件
            topMidNode.MouseLeftButtonDown += TopDragArea_MouseLeftButtonDown;
            topMidNode.MouseMove += TopDragArea_MouseMove;
            topMidNode.MouseLeftButtonUp += TopDragArea_MouseLeftButtonUp;
            bottomMidNode.MouseLeftButtonDown += BottomDragArea_MouseLeftButtonDown;
            bottomMidNode.MouseMove += BottomDragArea_MouseMove;
            bottomMidNode.MouseLeftButtonUp += BottomDragArea_MouseLeftButtonUp;

            //整体拖动效果
            bgRect.PreviewMouseLeftButtonDown += BgRect_PreviewMouseLeftButtonDown;
            bgRect.PreviewMouseMove += BgRect_PreviewMouseMove;
            bgRect.PreviewMouseLeftButtonUp += BgRect_PreviewMouseLeftButtonUp;
        }

        #region 铅笔工具整体拖动效果实现
        /// <summary>
        /// Shared by all drag gestures; capture keeps one element receiving the moves, so one drag
        /// runs at a time.
        /// </summary>
        private Point _startPoint;
        bool _isLeftMouseDown;
        /// <summary>
        /// The range is recorded at press, and _startPoint stays fixed for the whole drag. Each
        /// move therefore passes the total offset since press (for example 30 then 40 px), not the
        /// step since the last move.
        /// </summary>
        private void BgRect_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            bgRect.CaptureMouse();
            VibratoParamController.Instance.RecordStartVibratoRangeInfo();
            _startPoint = e.GetPosition(vibratoCanvas);
            _isLeftMouseDown = true;
        }

        private void BgRect_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (_isLeftMouseDown) {
                Point pos = e.GetPosition(vibratoCanvas);
                double offsetX = pos.X - _startPoint.X;
                // A zero offset skips the controller call.
                if (offsetX != 0.0) {
                    VibratoParamController.Instance.OffsetVibratoStartAndEndPoint(offsetX, _scrollZoomInfoProvider);
                }
            }
        }

        private void BgRect_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (_isLeftMouseDown) {
                _isLeftMouseDown = false;
                bgRect.ReleaseMouseCapture();
            }
        }
        #endregion

        #region 铅笔工具左右(裁剪调整)区域拖动效果实现
        /// <summary>
        /// Head and tail bars share these handlers, and the sender picks the element; any sender
        /// other than tailBar is treated as the head.
        /// </summary>
        private void LeftDragArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            UIElement ele = object.Equals(sender, tailBar) ? tailBar : headBar;
            ele.CaptureMouse();
            VibratoParamController.Instance.RecordStartVibratoRangeInfo();
            _startPoint = e.GetPosition(vibratoCanvas);
            _isLeftMouseDown = true;
        }

        private void LeftDragArea_MouseMove(object sender, MouseEventArgs e) {
            if (_isLeftMouseDown) {
                // The bar is mapped to its grid only to choose between moving the start and moving
                // the end.
                var ele = object.Equals(sender, tailBar) ? tailGrid : headGrid;
                Point pos = e.GetPosition(vibratoCanvas);
                double offsetX = pos.X - _startPoint.X;
                if (offsetX != 0.0) {
                    if (ele == headGrid) {
                        VibratoParamController.Instance.OffsetVibratoStartPoint(offsetX, _scrollZoomInfoProvider);
                    } else {
                        VibratoParamController.Instance.OffsetVibratoEndPoint(offsetX, _scrollZoomInfoProvider);
                    }
                }
            }
        }

        private void LeftDragArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            UIElement ele = object.Equals(sender, tailBar) ? tailBar : headBar;
            if (_isLeftMouseDown) {
                _isLeftMouseDown = false;
                ele.ReleaseMouseCapture();
            }
        }
        #endregion

        #region 铅笔工具上下(腹、基频)区域拖动效果实现
        /// <summary>
        /// Amplitude drag records no range: the controller steps the amplitude directly.
        /// </summary>
        private void TopDragArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            _startPoint = e.GetPosition(vibratoCanvas);
            topMidNode.CaptureMouse();
            _isLeftMouseDown = true;
        }

        private void TopDragArea_MouseMove(object sender, MouseEventArgs e) {
            if (_isLeftMouseDown) {
                Point pos = e.GetPosition(vibratoCanvas);
                double offsetY = _startPoint.Y - pos.Y;
                if (offsetY != 0.0) {
                    // _startPoint moves with the mouse, so each move with vertical motion gives
                    // exactly one step whatever its distance. Screen Y grows downward, so going
                    // from y=200 to y=195 gives offsetY 5 and one increase.
                    _startPoint = pos;
                    if (offsetY > 0) {
                        VibratoParamController.Instance.IncreaseAmplitude();
                    } else {
                        VibratoParamController.Instance.DecreaseAmplitude();
                    }
                }
            }
        }

        private void TopDragArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (_isLeftMouseDown) {
                _isLeftMouseDown = false;
                topMidNode.ReleaseMouseCapture();
            }
        }
        private void BottomDragArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            _startPoint = e.GetPosition(vibratoCanvas);
            bottomMidNode.CaptureMouse();
            _isLeftMouseDown = true;
        }

        /// <summary>
        /// The bottom node uses horizontal motion: rightward steps frequency up and leftward steps
        /// it down, one step per move event.
        /// </summary>
        private void BottomDragArea_MouseMove(object sender, MouseEventArgs e) {
            if (_isLeftMouseDown) {
                Point pos = e.GetPosition(vibratoCanvas);
                double offsetX = pos.X - _startPoint.X;
                if (offsetX != 0.0) {
                    _startPoint = pos;
                    if (offsetX > 0) {
                        VibratoParamController.Instance.IncreaseFrequency();
                    } else {
                        VibratoParamController.Instance.DecreaseFrequency();
                    }
                }
            }

        }
        private void BottomDragArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (_isLeftMouseDown) {
                _isLeftMouseDown = false;
                bottomMidNode.ReleaseMouseCapture();
            }
        }
        #endregion

        #region 铅笔工具确认和取消区域
        /// <summary>
        /// Commits the controller's current editing vibrato, the one the drags have changed, rather
        /// than a local copy.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            var vibratoStyle = VibratoParamController.Instance.EditingVibrato;
            VibratoParamController.Instance.UpdateEditingNotesVibrato(vibratoStyle);
            SetMode();
            PlayControllerMgr.StopPlay();
            Application.Current.MainWindow?.Focus();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            SetMode();
        }

        /// <summary>
        /// Afterwards the input mode no longer passes IsValidMode, so the next UpdateView hides the
        /// board.
        /// </summary>
        private static void SetMode() {
            AppController.Instance.SetEditMode(EditMode.EditParam);
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.VibratoEditSelect);
        }
        #endregion

        #region 消息处理方法
        private void VibratoParamController_ChangeEditingVibratoEvent(object sender, ToolEventArgs e) {
            //更新表中颤音预览板
            UpdateView();
        }
        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e) {
            //更新表中颤音预览板
            UpdateView();
        }
        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e) {
            UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e) {
            //可能是合成完成，部分音符的颤音预览板布局可能要改变
            UpdateView();
        }
        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e) {
            //更新表中颤音预览板
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e) {
            //更新表中颤音预览板
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e) {
            //更新表中颤音预览板
            UpdateView();
        }
        #endregion

        #region 界面布局区
        private void UpdateView() {
            // The board is collapsed first, so any state failing the check ends up hidden.
            this.Visibility = Visibility.Collapsed;
            if (IsValidMode()) {
                this.Visibility = Visibility.Visible;
                LayoutBtnPanel();
                LayoutHeadTailGrid();
            }
        }

        private bool IsValidMode() {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam &&
                appStatus.EditParamType == ParamType.Pitch &&
                appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview &&
                !IsPreviewMode;
        }

        private void LayoutBtnPanel() {
            // The panel sits at the top-right corner of the first editing note's back area.
            INote firstNote = VibratoParamController.Instance.GetEditingVibratoNoteList().FirstOrDefault();
            Rect rect = VibratoParamController
                .Instance.GetBackAreaRectForNote(firstNote, _scrollZoomInfoProvider);
            btnPanel.Visibility = Visibility.Collapsed;
            // The controller's rect is shifted by the scroll offset turned into pixels: 20 px per
            // unit with a 5-unit horizontal offset adds 100 px to X. An empty rect leaves the
            // panel collapsed.
            if (!rect.IsEmpty) {
                double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                double offsetX = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit() *
                    _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
                double offsetY = pixPerKey * _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
                rect.X += offsetX;
                rect.Y += offsetY;

                btnPanel.Visibility = Visibility.Visible;
                btnPanel.SetValue(Canvas.LeftProperty, rect.Right - btnPanel.Width);
                btnPanel.SetValue(Canvas.TopProperty, rect.Y);
            }
        }

        /// <summary>
        /// Positions the background border over the whole vibrato range with the same scroll shift
        /// as the button panel.
        /// </summary>
        private void LayoutHeadTailGrid() {
            Rect rect = VibratoParamController.Instance
                .GetBackAreaRectForVibratoLine(_scrollZoomInfoProvider);
            BgBorder.Visibility = Visibility.Collapsed;
            if (!rect.IsEmpty) {
                double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                double offsetX = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit() *
                    _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
                double offsetY = pixPerKey * _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
                rect.X += offsetX;
                rect.Y += offsetY;
                const double delta = 10; //10像素的垂直偏差
                const double deltaM = 0.5; //引导线的水平偏差
                // stick is minus the rect height: a height of 40 gives -40. Used as a margin, it
                // stretches each guide stick over the full height, delta extends it 10 px further,
                // and deltaM pushes the head stick left and the tail stick right by half a pixel.
                double stick = rect.Y - rect.Bottom;

                BgBorder.Visibility = Visibility.Visible;
                BgBorder.SetValue(Canvas.LeftProperty, rect.Left);
                BgBorder.SetValue(Canvas.TopProperty, rect.Y);
                BgBorder.Width = rect.Width;
                BgBorder.Height = rect.Height;
                headStick.Margin = new Thickness(-deltaM, -delta, 0, stick);
                tailStick.Margin = new Thickness(0, stick, deltaM, -delta);
            }
        }
        #endregion
    }

}
