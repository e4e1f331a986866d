/*
 * Lets the user edit a line of control points on a canvas. A left click on the canvas turns the
 * mouse position into a position/value node and inserts it into Mgr.EditingLineParam. Each
 * ControlPointView child reports drags, releases and right clicks back through HandleViewSignal.
 * Pixels and node values are linked by two mappings over Mgr's visible bounds: GetNodeByPoint goes
 * from pixels to clamped integers, and LayoutControlPointView goes back from nodes to pixels.
 * After a click or a handled signal the panel rebuilds or moves the point views and sends
 * ControlPointUpdated. Mgr must be set before the first click or signal, since both read it
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model.Line;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// ControlPointPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPointPanelView : UserControl, IViewSignalReceiver
    {
        /// <summary>
        /// Signal name this panel sends through ViewSignalMgr after a canvas click and after every
        /// signal that reaches HandleViewSignal, whichever signal name that was.
        /// </summary>
        public static readonly string ControlPointUpdated = "ctlPointUpdated";
        public IControlPointMgr Mgr { set; get; }

        /// <summary>
        /// Width and height, in pixels, of each point view; layout subtracts half of it so that the
        /// view is centred on its node.
        /// </summary>
        private double _pointViewWH = 10;

        //初始化
        public ControlPointPanelView()
        {
            InitializeComponent();
            // Any left click on the canvas inserts a new node; there is no separate mode for
            // adding points.
            canvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
        }

        //画布的点击事件
        private void Canvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //计算点击坐标->得到对应的控制点参数
            Point point = GetPointInVisibleArea(e);
            // The clamping in GetNodeByPoint keeps the new node inside the visible bounds before
            // it is inserted in order.
            LineParamNode paramNode = GetNodeByPoint(point);

            //插入到线上
            Mgr.EditingLineParam.InsertNodeInOrder(new LinkedListNode<LineParamNode>(paramNode));
            //更新界面
            UpdateView();

            //发出消息通知控制点更新了
            ViewSignalMgr.SendSignal(this, ControlPointUpdated, null);
        }

        //获取鼠标事件中，鼠标到底板上的坐标
        private Point GetPointInVisibleArea(MouseEventArgs e)
        {
            return e.GetPosition(canvas);
        }

        //保证指定的值在minValue-maxValue范围之内
        private int RestrictValueInRange(int value, int minValue, int maxValue)
        {
            return Math.Min(maxValue, Math.Max(minValue, value));
        }

        //根据给定的坐标 计算该坐标对应的控制点参数（需要保证该结果位于控制区域）
        private LineParamNode GetNodeByPoint(Point point)
        {
            LineParamNode paramNode = new LineParamNode();
            // Linear map from pixels to position. For example, with a width of 400, bounds 0..1000
            // and X = 100, the result is (100/400)*1000 + 0 = 250; the int cast truncates toward
            // zero.
            paramNode.Pos = (int)((point.X / canvas.ActualWidth) * (Mgr.VisiblePosRightBound - Mgr.VisiblePosLeftBound)) + Mgr.VisiblePosLeftBound;
            // A mouse position left of or beyond the canvas maps outside the bounds, so it is
            // pinned to the nearest edge.
            paramNode.Pos = RestrictValueInRange(paramNode.Pos, Mgr.VisiblePosLeftBound, Mgr.VisiblePosRightBound);
            // Y is flipped because canvas Y grows downward while values grow upward. For example,
            // with a height of 200, bounds 0..100 and Y = 50, the result is (150/200)*100 + 0 =
            // 75.
            paramNode.Value = (int)(((canvas.ActualHeight - point.Y) / canvas.ActualHeight) * (Mgr.VisibleValueTopBound - Mgr.VisibleValueBottomBound)) + Mgr.VisibleValueBottomBound;
            paramNode.Value = RestrictValueInRange(paramNode.Value, Mgr.VisibleValueBottomBound, Mgr.VisibleValueTopBound);
            return paramNode;
        }

        //根据指定的 控制点参数对应的缓存对象  更新 给定的UI对象 的位置
        private void LayoutControlPointView(ControlPointView v, LinkedListNode<LineParamNode> node)
        {
            double actH = canvas.ActualHeight;
            double actW = canvas.ActualWidth;
            // Inverse of GetNodeByPoint; it assumes that each pair of bounds differs, or the scale
            // becomes infinite.
            double pixPerValue = actH / (Mgr.VisibleValueTopBound - Mgr.VisibleValueBottomBound);
            double pixPerPos = actW / (Mgr.VisiblePosRightBound - Mgr.VisiblePosLeftBound);

            v.Width = _pointViewWH;
            v.Height = _pointViewWH;
            // The pixel X is shifted left by half the view size to centre the view. For example,
            // with pixPerPos 0.4, Pos 250 and left bound 0, the view is placed at 100 - 5 = 95.
            v.SetValue(Canvas.LeftProperty, pixPerPos * (node.Value.Pos - Mgr.VisiblePosLeftBound) - 0.5 * _pointViewWH);
            // Height minus the scaled value flips back to canvas Y. For example, with height 200,
            // bounds 0..100 and Value 75, the view is placed at 200 - 150 - 5 = 45.
            v.SetValue(Canvas.TopProperty, actH - pixPerValue * (node.Value.Value - Mgr.VisibleValueBottomBound) - 0.5 * _pointViewWH);
        }

        //更新控制点界面
        public void UpdateView()
        {
            //清除之前的控制点界面对象
            List<UIElement> lst = new List<UIElement>();
            // The views are collected first and removed afterwards, because the Children
            // collection cannot be changed while it is being enumerated. Other kinds of canvas
            // children are left in place.
            foreach (var item in canvas.Children)
            {
                if (item is ControlPointView)
                {
                    lst.Add(item as UIElement);
                }
            }
            foreach (UIElement item in lst)
            {
                canvas.Children.Remove(item);
            }

            //获取当前编辑的线条对象
            LineParam srcLineSection = Mgr.EditingLineParam;

            //按照当前显示区域更新界面
            if (srcLineSection != null && srcLineSection.Length() > 0)
            {
                // The loop stops at End, so End itself is not treated as a point. Only the
                // position is checked against the visible range; a node's value is not, so an
                // out-of-range value still gets a view.
                for (LinkedListNode<LineParamNode> node = srcLineSection.Begin; node != srcLineSection.End; node = node.Next)
                {
                    if (node.Value.Pos >= Mgr.VisiblePosLeftBound)
                    {
                        if (node.Value.Pos <= Mgr.VisiblePosRightBound)
                        {
                            //添加到canvas中
                            ControlPointView v = new ControlPointView();
                            canvas.Children.Add(v);

                            //绑定数据信息，并且由数据信息确定位置
                            v.BindData(node);
                            // BindData runs before layout so that the view carries the node that
                            // HandleViewSignal later reads back.
                            LayoutControlPointView(v, node);
                        }
                    }
                }
            }
        }

        //处理控制点界面跟当前界面的信号通知
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            // The sender is expected to be a ControlPointView bound to a LinkedListNode; info is
            // that node itself, so changes made through it affect the line directly.
            ControlPointView v = sender as ControlPointView;
            LinkedListNode<LineParamNode> info = v.GetBindedData() as LinkedListNode<LineParamNode>;

            // A drag and a release are handled the same way: the node is reset in place and only
            // this view is moved, without rebuilding the others.
            if (signalName.Equals(ControlPointView.LeftMouseMove) || signalName.Equals(ControlPointView.LeftMouseUp))
            {
                //收到鼠标移动的控制点，需要计算一下其对应的控制点参数，并且更新界面：1.修改绑定关系 2.改变界面控制点位置
                MouseEventArgs e = data as MouseEventArgs;
                Point point = GetPointInVisibleArea(e);
                LineParamNode paramNode = GetNodeByPoint(point);
                //在原来位置的基础上重置节点的参数为新参数
                Mgr.EditingLineParam.ResetNodeInside(info, paramNode);
                //根据节点参数重置控制点View的位置
                LayoutControlPointView(v, info);
            }
            else if (signalName.Equals(ControlPointView.RightMouseDown))
            {
                //收到鼠标右键，需要把对应的控制点去掉 从而更新界面
                Mgr.EditingLineParam.RemoveNode(info);
                // The removed node's view is stale, so the whole set of point views is rebuilt.
                UpdateView();
            }

            //发出消息通知控制点更新了
            ViewSignalMgr.SendSignal(this, ControlPointUpdated, null);

            // Always reports the signal as handled, including names this method does not act on.
            return true;
        }
    }
}
