/*
 * Overlay for erasing part of the pitch curve by dragging across it. It is visible only while
 * editing the Pitch parameter with the eraser tool outside preview mode. Left-down seeds
 * LineParamEditMgr with the current edited pitch line and a start node taken from the pointer.
 * Each move adds a node and draws a full-height selection band. Left-up commits the result through
 * PitchParamController when its Length() exceeds 3. The mouse is captured between down and up, so
 * a drag continues even when the pointer leaves the board.
 */
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch
{
    /// <summary>
    /// EraserSelectBoard.xaml 的交互逻辑
    /// </summary>
    public partial class EraserSelectBoard : UserControl
    {
        /// <summary>
        /// Set on left-down and cleared on left-up; mouse moves only edit while it is true.
        /// </summary>
        private Boolean _isLeftMouseDownInBoard;
        public Boolean IsPreviewMode { get; set; }
        /// <summary>
        /// Holds the original line and the points gathered during one drag; the same instance is
        /// reused for every drag.
        /// </summary>
        private readonly LineParamEditMgr _lineEditMgr = new LineParamEditMgr();
        private readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public EraserSelectBoard()
        {
            InitializeComponent();
            AppController.ChangeToolTypeEvent += AppController_ChangeToolTypeEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            AppController.RefreshEvent += AppController_RefreshEvent;

            MouseLeftButtonDown += EraserSelectBoard_leftMouseDown;
            MouseMove += EraserSelectBoard_MouseMove;
            MouseLeftButtonUp += EraserSelectBoard_leftMouseUp;
        }

        private void AppController_ChangeToolTypeEvent(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditParamType(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_RefreshEvent(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// 只有擦除状态下，点击画布，表示擦除点击处的一个参数点。
        /// 不一定只点击了该参数所属的画布上，但画布要紧密贴合音高框。
        /// </summary>
        private void EraserSelectBoard_leftMouseDown(Object sender, MouseButtonEventArgs e)
        {
            // During playback, all three mouse handlers mark the event handled and do nothing
            // else.
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }

            if (Object.Equals(sender, this))
            {
                Point point = e.GetPosition(this); //注意，不是相较于水平滚轴的坐标，没必要。
                LineParamNode lineParamNode = GetEraseNodeByPoint(point);
                // Order matters: the original line is loaded and points from an earlier drag are
                // cleared before the new start node is set.
                _lineEditMgr.SetOriLineParam(PitchParamController.Instance.GetEditedPitchLineInActiveSingingTrack());
                _lineEditMgr.ClearNewPoints();
                _lineEditMgr.SetStartPoint(lineParamNode);

                selectingArea.StartPoint = point;
                selectingArea.EndPoint = point;
                // The band stays hidden until the first move, so a plain click shows nothing.
                selectingArea.Visibility = Visibility.Hidden;
                e.Handled = true;
            }
            // Capturing keeps move and up events arriving here while the pointer is outside the
            // board.
            _isLeftMouseDownInBoard = true;
            CaptureMouse();
        }

        private void EraserSelectBoard_MouseMove(Object sender, MouseEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }

            if (_isLeftMouseDownInBoard)
            {
                Point point = e.GetPosition(this);
                LineParamNode lineParamNode = GetEraseNodeByPoint(point);
                _lineEditMgr.UpdateNewPoint(lineParamNode);
                selectingArea.EndPoint = e.GetPosition(this);
                // Only the X range shapes the band, which always spans the full height. For
                // example, a start at x = 200 and an end at x = 120 give a margin of 120 and a
                // width of 80.
                CalcTopLeftPointAndBottomRightPoint(selectingArea.StartPoint,
                    selectingArea.EndPoint,
                    out Point topLeftPoint,
                    out Point bottomRightPoint);
                selectingArea.Visibility = Visibility.Visible;
                selectingArea.Margin = new Thickness(topLeftPoint.X, 0, 0, 0);
                selectingArea.Width = bottomRightPoint.X - topLeftPoint.X;
                selectingArea.Height = ActualHeight;
                e.Handled = true;
            }
        }

        private void EraserSelectBoard_leftMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            if (_isLeftMouseDownInBoard)
            {
                _isLeftMouseDownInBoard = false;
                selectingArea.EndPoint = e.GetPosition(this);
                // 隐藏选择框。
                selectingArea.Visibility = Visibility.Hidden;
                LineParam result = _lineEditMgr.NewLineParam; //曲线编辑结果
                // Results with Length() of 3 or less are discarded without editing the pitch line.
                if (result.Length() > 3)
                {
                    PitchParamController.Instance.EditPitchLine(result);
                }
                // Points are cleared whether or not anything was committed.
                _lineEditMgr.ClearNewPoints();
            }
            // Capture is released on every left-up outside playback, even when no drag was in
            // progress.
            ReleaseMouseCapture();
            e.Handled = true;
        }

        private LineParamNode GetEraseNodeByPoint(Point point)
        {
            // The scroll and zoom provider converts a point in board coordinates into a node on
            // the pitch curve.
            return PitchPointConverter.GetEraseNodeByPointInScroll(point, _scrollZoomInfoProvider);
        }

        /// <summary>
        /// Normalizes two corners. For example, (5,40) and (30,10) give top-left (5,10) and
        /// bottom-right (30,40).
        /// </summary>
        private static void CalcTopLeftPointAndBottomRightPoint(Point p0,
            Point p1,
            out Point topLeftPoint,
            out Point bottomRightPoint)
        {
            topLeftPoint = p0;
            bottomRightPoint = p0;
            topLeftPoint.X = Math.Min(p0.X, p1.X);
            topLeftPoint.Y = Math.Min(p0.Y, p1.Y);
            bottomRightPoint.X = Math.Max(p0.X, p1.X);
            bottomRightPoint.Y = Math.Max(p0.Y, p1.Y);
        }

        private void UpdateView()
        {
            // Re-evaluated on each subscribed event, including RefreshEvent.
            Visibility = Visibility.Hidden;
            if (IsValidMode())
            {
                Visibility = Visibility.Visible;
            }
        }

        private Boolean IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // All four conditions must hold for the board to be visible and receive mouse input.
            return appStatus.EditMode == EditMode.EditParam
                   && appStatus.EditParamType == ParamType.Pitch
                   && appStatus.ToolType == ToolType.Eraser
                   && !IsPreviewMode;
        }
    }
}
