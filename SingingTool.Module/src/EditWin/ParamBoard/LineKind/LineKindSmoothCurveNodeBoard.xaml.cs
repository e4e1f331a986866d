/*
 * Shows draggable control-point markers for building a smooth line-kind curve and mirrors
 * SmoothLineKindController's node list. A click on the canvas adds a node at the converted
 * position. The controller's control-point event rebuilds every marker and is honored only in
 * control-point input mode. Markers report drags and right clicks through HandleViewSignal: a drag
 * moves only that node and re-lays its marker and the button panel, and a right-button release
 * deletes the node. Parameter-type or input-mode changes discard all nodes, while zoom and area
 * changes only reposition them. OK submits with a two-pixel tolerance and clears; Cancel just
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Module.EditWin.ParamBoard.Pitch.SmoothPitchCurve;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    /// <summary>
    /// LineKindSmoothCurveNodeBoard.xaml 的交互逻辑
    /// </summary>
    public partial class LineKindSmoothCurveNodeBoard : UserControl, IViewSignalReceiver
    {
        /// <summary>
        /// Marker width and height in pixels; the -5 offsets in LayoutSmoothLineKindNodeView are
        /// half of this value.
        /// </summary>
        private const double CurveNodeViewWh = 10;
        public bool IsPreviewMode { get; set; }
        private readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public LineKindSmoothCurveNodeBoard()
        {
            // Left unclipped so markers centred on points at the edges still show in full.
            this.ClipToBounds = false;
            InitializeComponent();
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            SmoothLineKindController.ChangeLineKindControlPointEvent += SmoothLineKindCurveController_ChangeLineKindControlPointEvent;
            EditCanvas.MouseLeftButtonDown += Canvas_MouseLeftButtonDown;
        }

        private void AppController_ChangeEditParamType(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode) return;
            // Any pending control points are thrown away when the parameter type changes.
            SmoothLineKindController.Instance.DeleteAllNodes();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode) return;
            SmoothLineKindController.Instance.DeleteAllNodes();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode) return;
            UpdateSubviewLayout();
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            // Unlike the zoom handler, this also runs in preview mode.
            UpdateSubviewLayout();
        }

        private void SmoothLineKindCurveController_ChangeLineKindControlPointEvent(object sender, ToolEventArgs e)
        {
            if (IsPreviewMode) return;
            UpdateView();
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsPreviewMode) return;
            Point point = e.GetPosition(EditCanvas);
            LineParamNode node = LineKindParamPointConverter.GetNodeByPoint(point, this.ActualHeight, _scrollZoomInfoProvider);
            // The node is added to the controller only; the markers are rebuilt from the
            // controller's change event.
            SmoothLineKindController.Instance.AddNode(node.Pos, node.Value);
        }
        
        private void UpdateSubviewLayout()
        {
            // Repositions the existing markers from their bound nodes without recreating them.
            foreach (UIElement child in EditCanvas.Children)
            {
                if (child is SmoothPitchCurveNodeView view)
                {
                    var node = view.GetBindedData() as SingingTool.Model.SmoothCurve.ISmoothCurveNode;
                    LayoutSmoothLineKindNodeView(view, node);
                }
            }
            LayoutBtnPanel();
        }

        private void UpdateView()
        {
            // The view stays collapsed unless a line-kind parameter is edited in control-point
            // input mode.
            Visibility = Visibility.Collapsed;
            if (IsValidMode())
            {
                Visibility = Visibility.Visible;
                UpdateView_rough();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam
                   && ParamTypeHelper.IsLineKind(appStatus.EditParamType)
                   && appStatus.LineParamInputMode == LineParamInputMode.ControlPoint
                   && !IsPreviewMode;
        }
        
        private void UpdateView_rough()
        {
            // Walks backwards so RemoveAt does not shift unvisited indices; only markers are
            // removed, so BtnPanel survives.
            for (int i = EditCanvas.Children.Count - 1; i >= 0; i--)
            {
                if (EditCanvas.Children[i] is SmoothPitchCurveNodeView)
                    EditCanvas.Children.RemoveAt(i);
            }

            IReadOnlyList<SingingTool.Model.SmoothCurve.ISmoothCurveNode> nodes = SmoothLineKindController.Instance.CurveNodeList;
            if (nodes != null && nodes.Count > 0)
            {
                foreach (var node in nodes)
                {
                    SmoothPitchCurveNodeView nodeView = new SmoothPitchCurveNodeView();
                    EditCanvas.Children.Add(nodeView);
                    nodeView.BindData(node);
                    LayoutSmoothLineKindNodeView(nodeView, node);
                }
            }

            LayoutBtnPanel();
        }

        private void LayoutSmoothLineKindNodeView(SmoothPitchCurveNodeView view, SingingTool.Model.SmoothCurve.ISmoothCurveNode node)
        {
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            view.Width = CurveNodeViewWh;
            view.Height = CurveNodeViewWh;
            
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            // Centres the 10x10 marker on the point; for example, a point at x=120 gives
            // Canvas.Left=115.
            view.SetValue(Canvas.LeftProperty, LineKindParamPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos) - 5);
            view.SetValue(Canvas.TopProperty, LineKindParamPointConverter.GetPointY(node.Value, this.ActualHeight) - 5);
        }

        /// <summary>
        /// 根据Node列表的边界位置定位按钮view
        /// </summary>
        private void LayoutBtnPanel()
        {
            // The controller's rectangle around all nodes, enlarged for the buttons; an empty
            // rectangle hides the panel.
            Rect area = SmoothLineKindController.Instance.GetAllNodesAreaRectExpandedForButtons(_scrollZoomInfoProvider, ActualHeight);
            BtnPanel.Visibility = Visibility.Collapsed;
            if (!area.IsEmpty)
            {
                double visibleLeftPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit() * _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit; //鼠标可见区域左侧在WorkRectView中的位置
                // The offset and the later subtraction cancel on X. With area.Right=300 and
                // visibleLeftPos=1000 the panel lands at 300 minus its width, right-aligned to the
                // area. Y is left unchanged.
                area.Offset(visibleLeftPos, 0);
                BtnPanel.Visibility = Visibility.Visible;
                double x = area.Right - visibleLeftPos - BtnPanel.Width;
                BtnPanel.SetValue(Canvas.LeftProperty, x);
                BtnPanel.SetValue(Canvas.TopProperty, area.Y);
            }
        }
        
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            SmoothPitchCurveNodeView view = sender as SmoothPitchCurveNodeView;
            var curveNode = view.GetBindedData() as SingingTool.Model.SmoothCurve.ISmoothCurveNode;
            // A left drag and a left release are handled the same way: the node snaps to the
            // cursor's converted position.
            if (signalName.Equals(SmoothPitchCurveNodeView.LeftMouseMove) || signalName.Equals(SmoothPitchCurveNodeView.LeftMouseUp))
            {
                Point point = (data as MouseEventArgs).GetPosition(EditCanvas);
                LineParamNode node = LineKindParamPointConverter.GetNodeByPoint(point, this.ActualHeight, _scrollZoomInfoProvider);
                SmoothLineKindController.Instance.MoveNode(curveNode, node.Pos, node.Value);
                LayoutSmoothLineKindNodeView(view, curveNode);
                LayoutBtnPanel();
            }
            else if (signalName.Equals(SmoothPitchCurveNodeView.RightMouseUp))
            {
                SmoothLineKindController.Instance.DeleteNode(curveNode);
            }
            // Always reports the signal as handled.
            return true;
        }

        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Two pixels are converted to position units and truncated; for example, 0.25 px per
            // unit gives 8 and 4 px per unit gives 0.
            int tolerancePos = (int)(2 / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit()); // 曲线和原始折线偏移两个像素以下合并
            SmoothLineKindController.Instance.SubmitEditCurve(tolerancePos);
            // Nodes are cleared only after submitting, since SubmitEditCurve is called while they
            // still exist.
            SmoothLineKindController.Instance.DeleteAllNodes();
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            SmoothLineKindController.Instance.DeleteAllNodes();
        }
    }
}
