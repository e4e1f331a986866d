/*
 * Lets the user place, drag and delete control points for a smooth pitch curve on a canvas over
 * the pitch editor. A click on empty canvas becomes a node in the shared
 * SmoothPitchCurveController singleton. The controller's change event rebuilds one marker view per
 * node, while zoom or scroll changes only move the existing markers and the button panel. Markers
 * report drags and right clicks back through HandleViewSignal, which moves or deletes the bound
 * node. Switching the parameter type or the input mode clears all pending nodes. OK submits the
 * curve and then clears the nodes, and Cancel only clears them.
 */
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Model.SmoothCurve;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.SmoothPitchCurve
{
    /// <summary>
    /// SmoothPitchCurveNodeBoard.xaml 的交互逻辑
    /// </summary>
    public partial class SmoothPitchCurveNodeBoard : UserControl, IViewSignalReceiver
    {
        /// <summary>
        /// When true, every controller-event handler and the canvas click return at once, so a
        /// preview copy of this board neither clears nodes nor draws markers; the OK and Cancel
        /// handlers do not check it.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        /// <summary>
        /// Width and height in pixels of each node marker; layout subtracts half of it from both
        /// coordinates so the marker is centred on its node.
        /// </summary>
        private double _curveNodeViewWH = 10;

        public SmoothPitchCurveNodeBoard()
        {
            InitializeComponent();
            // Switching parameter type or input mode discards pending nodes, a node change
            // rebuilds the markers, and a zoom or scroll change only repositions them.
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            SmoothPitchCurveController.ChangePitchControlPointEvent += SmoothPitchCurveController_ChangePitchControlPointEvent;
            canvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
        }

        //切换编辑类型
        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            if(IsPreviewMode)
            {
                return;
            }
            SmoothPitchCurveController.Instance.DeleteAllNodes();
        }

        //获取可视区域内的点坐标
        private Point GetPointInVisibleArea(MouseEventArgs e)
        {
            Point p = e.GetPosition(canvas);
            // Subtracts the scroll offset, converted to pixels, to turn a canvas point into
            // visible-area coordinates for PitchPointConverter; for example an offset of 100 units
            // at 0.2 pixels per unit moves the point 20 pixels left.
            p.X -= _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit * _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            p.Y -= _scrollZoomInfoProvider.CurrentVerticalOffsetUnit * _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            return p;
        }

        //画布点击
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on empty canvas arrive here, because a marker marks its own left press
            // as handled; dragging a marker therefore never adds a node.
            if(IsPreviewMode)
            {
                return;
            }

            //获取操作坐标
            LineParamNode node = PitchPointConverter.GetNodeByPoint(GetPointInVisibleArea(e), _scrollZoomInfoProvider);
            //添加一个确定的锚点并稍后计算出曲线
            SmoothPitchCurveController.Instance.AddNode(node.Pos, node.Value);
        }

        //输入模式改变
        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode)
            {
                return;
            }
            SmoothPitchCurveController.Instance.DeleteAllNodes();
        }

        //画笔锚点改变
        private void SmoothPitchCurveController_ChangePitchControlPointEvent(object sender, ToolEventArgs e)
        {
            if(IsPreviewMode)
            {
                return;
            }
            UpdateView();
        }

        //滚动条或缩放比例改变
        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode)
            {
                return;
            }
            UpdateSubviewLayout();
        }

        //视图刷新
        private void UpdateView()
        {
            //状态和模式
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // Hidden first, then shown only in the control-point input mode of pitch parameter
            // editing; markers are rebuilt only in that case, so in other modes old markers stay
            // on the hidden canvas.
            Visibility = Visibility.Hidden;

            //根据状态和模式刷新视图
            if (appStatus.EditMode == EditMode.EditParam && appStatus.EditParamType == ParamType.Pitch
                && appStatus.LineParamInputMode == LineParamInputMode.ControlPoint)
            {
                Visibility = Visibility.Visible;
                UpdateView_rough();
            }
        }

        //只是更新布局
        private void UpdateSubviewLayout()
        {
            // Repositions the existing markers from their bound nodes without creating or removing
            // any, which is enough when only the zoom or scroll changed.
            foreach(object child in canvas.Children)
            {
                if(child is SmoothPitchCurveNodeView)
                {
                    SmoothPitchCurveNodeView view = child as SmoothPitchCurveNodeView;
                    ISmoothCurveNode node = view.GetBindedData() as ISmoothCurveNode;
                    LayoutSmoothPitchCurveNodeView(view, node);
                }
            }

            LayoutBtnPanel();
        }

        //布局锚点
        private void LayoutSmoothPitchCurveNodeView(SmoothPitchCurveNodeView v, ISmoothCurveNode node)
        {
            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            v.Width = _curveNodeViewWH;
            v.Height = _curveNodeViewWH;
            // Centres the marker on the node: with 0.25 pixels per position unit and Pos 480, Left
            // is 120 - 5 = 115. No scroll offset is applied here, unlike the visible-area
            // conversion used for clicks.
            v.SetValue(Canvas.LeftProperty, pixPerPos * node.Pos - 0.5 * _curveNodeViewWH);
            v.SetValue(Canvas.TopProperty, PitchPointConverter.GetPointY(node.Value, pixPerKey, 0) - 0.5 * _curveNodeViewWH);
        }

        //布局按钮面板
        private void LayoutBtnPanel()
        {
            // When the controller's rect is empty the panel stays hidden; otherwise the rect is
            // shifted by the scroll offset in pixels, the reverse of GetPointInVisibleArea, and
            // the panel is pinned to its top-right corner.
            Rect rect = SmoothPitchCurveController.Instance.GetAllNodesAreaRectExpandedForButtons(_scrollZoomInfoProvider);
            btnPanel.Visibility = Visibility.Hidden;
            if(!rect.IsEmpty)
            {
                double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                double visibleOffsetXPix = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit() * _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
                double visibleOffsetYPix = pixPerKey * _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;

                rect.X += visibleOffsetXPix;
                rect.Y += visibleOffsetYPix;

                btnPanel.Visibility = Visibility.Visible;
                btnPanel.SetValue(Canvas.LeftProperty, rect.Right - btnPanel.Width);
                btnPanel.SetValue(Canvas.TopProperty, rect.Y);
            }
        }

        //局部绘制
        private void UpdateView_rough()
        {
            // Markers are gathered first and removed afterwards because removing from
            // canvas.Children while enumerating it throws; other children, such as the button
            // panel, are kept.
            List<UIElement> childsNeedToBeRemoved = new List<UIElement>();
            foreach (object child in canvas.Children)
            {
                if (child is SmoothPitchCurveNodeView)
                {
                    childsNeedToBeRemoved.Add(child as UIElement);
                }
            }
            foreach (UIElement child in childsNeedToBeRemoved)
            {
                canvas.Children.Remove(child);
            }

            // Creates one new marker per node in controller order, each bound to its node so that
            // later drags and right clicks can read the node back from the marker.
            IReadOnlyList<ISmoothCurveNode> nodeList = SmoothPitchCurveController.Instance.CurveNodeList;
            if (nodeList != null && nodeList.Count > 0)
            {
                foreach (ISmoothCurveNode node in nodeList)
                {
                    SmoothPitchCurveNodeView v = new SmoothPitchCurveNodeView();
                    canvas.Children.Add(v);
                    v.BindData(node);
                    LayoutSmoothPitchCurveNodeView(v, node);
                }
            }

            LayoutBtnPanel();
        }

        //锚点拖拽
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            // Sender is the marker and data is its mouse event; the node is the one bound when the
            // markers were built. Any other signal name, such as LeftMouseDown, changes nothing
            // and still returns true.
            SmoothPitchCurveNodeView v = sender as SmoothPitchCurveNodeView;
            ISmoothCurveNode node = v.GetBindedData() as ISmoothCurveNode;

            //鼠标左键 拖一拖
            if (signalName.Equals(SmoothPitchCurveNodeView.LeftMouseMove))
            {
                MouseEventArgs e = data as MouseEventArgs;

                // Each move converts the pointer to a position and pitch and moves the node there,
                // then repositions only this marker and the button panel instead of rebuilding
                // every marker.
                LineParamNode newNode = PitchPointConverter.GetNodeByPoint(GetPointInVisibleArea(e), _scrollZoomInfoProvider);
                SmoothPitchCurveController.Instance.MoveNode(node, newNode.Pos, newNode.Value);

                //重新定位
                LayoutSmoothPitchCurveNodeView(v, node);
                LayoutBtnPanel();
            }
            //鼠标左键 松开
            else if (signalName.Equals(SmoothPitchCurveNodeView.LeftMouseUp))
            {
                // The release applies the final pointer position once more, so the node ends where
                // the button was let go.
                MouseEventArgs e = data as MouseEventArgs;
                LineParamNode newNode = PitchPointConverter.GetNodeByPoint(GetPointInVisibleArea(e), _scrollZoomInfoProvider);
                SmoothPitchCurveController.Instance.MoveNode(node, newNode.Pos, newNode.Value);

                //重新定位
                LayoutSmoothPitchCurveNodeView(v, node);
            }
            //右键删除定点
            else if (signalName.Equals(SmoothPitchCurveNodeView.RightMouseUp))
            {
                // Removes the node through the controller; this board does not remove the marker
                // itself.
                SmoothPitchCurveController.Instance.DeleteNode(node);
            }
            return true;
        }

        //确定
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            //几个像素以内应该可以认为是相同的位置，哪怕误差有一个通常的手抖范围
            int tolerancePos = (int)(2 / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());
            // The tolerance is about 2 pixels in position units, truncated: at 0.5 pixels per unit
            // it is 4, and above 2 pixels per unit it becomes 0. The nodes are cleared after
            // submitting, so the submit must come first.
            SmoothPitchCurveController.Instance.SubmitEditCurve(tolerancePos);
            SmoothPitchCurveController.Instance.DeleteAllNodes();
        }

        //取消
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            SmoothPitchCurveController.Instance.DeleteAllNodes();
        }
    }
}
