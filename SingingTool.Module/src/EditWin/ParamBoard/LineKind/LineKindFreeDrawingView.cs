/*
 * Lets the user draw a line-kind parameter freehand and shows the stroke while it is being drawn.
 * A press loads the active track's edited line into _lineEditMgr and sets the start node. Each
 * move appends the node under the cursor through AddNewPoint and redraws. Release commits
 * NewLineParam to LineKindMgr when its Length() exceeds 3, then clears it. Unlike the eraser
 * board, IsValidMode does not check the tool type, and this view does not listen for tool changes.
 * Rendering draws the in-progress stroke as a white polyline, thinned to about one pixel of change
 * and cut off past the right edge.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using SolidColorBrush = SharpDX.Direct2D1.SolidColorBrush;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    /// <summary>
    /// 折线图，用于参数编辑
    /// </summary>
    public class LineKindFreeDrawingView : FastRenderView
    {
        /// <summary>
        /// Set only by a press on this view; move and release ignore events from drags that began
        /// elsewhere.
        /// </summary>
        private bool _isLeftMouseDown = false;
        /// <summary>
        /// While true, IsValidMode fails and the view stays collapsed.
        /// </summary>
        public bool IsPreviewMode { get; set; }
        private LineParamEditMgr _lineEditMgr = new LineParamEditMgr();
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        
        public LineKindFreeDrawingView()
            : base()
        {
            // Clipping hides the part of the last segment that DrawLine lets run past the right
            // edge.
            ClipToBounds = true;
            // Mode, type and input-mode changes always call UpdateView, since they decide whether
            // the view should be visible at all.
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            AppController.RefreshEvent += AppController_RefreshEvent;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;

            MouseLeftButtonDown += ParamLineDrawingView_MouseLeftButtonDown;
            MouseMove += ParamLineDrawingView_MouseMove;
            MouseLeftButtonUp += ParamLineDrawingView_MouseLeftButtonUp;
        }
        
        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            // Refresh, zoom and area changes only redraw when the view is already shown.
            if (this.Visibility == Visibility.Visible) UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible) UpdateView();
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible) UpdateView();
        }
        
        private void ParamLineDrawingView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps the stroke going when the cursor leaves the view.
            CaptureMouse();
            e.Handled = true;
            // The original line is taken fresh on every press, then the new-point list is cleared
            // before the start node is set.
            _lineEditMgr.SetOriLineParam(LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(false));
            Point p = e.GetPosition(this);
            LineParamNode node = GetNodeByPoint(p);
            _lineEditMgr.ClearNewPoints();
            _lineEditMgr.SetStartPoint(node);
            _isLeftMouseDown = true;
        }

        private void ParamLineDrawingView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                Point p = e.GetPosition(this);
                LineParamNode node = GetNodeByPoint(p);
                // Every move event adds a node, so the stroke's density follows the mouse event
                // rate; DrawLine thins it when drawing.
                _lineEditMgr.AddNewPoint(node);
                UpdateView();
                e.Handled = true;
            }
        }

        private void ParamLineDrawingView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                ReleaseMouseCapture();
                e.Handled = true;

                var newLp = _lineEditMgr.NewLineParam;
                // Short strokes are dropped without touching the parameter.
                if (newLp.Length() > 3)
                {
                    LineKindMgr.Instance.EditLineKind(newLp);
                }
                
                // Clearing makes the next render draw nothing, removing the preview stroke.
                _lineEditMgr.ClearNewPoints();
                UpdateView();
            }
        }
        
        private LineParamNode GetNodeByPoint(Point point)
        {
            return LineKindParamPointConverter.GetNodeByPoint(point, ActualHeight, _scrollZoomInfoProvider);
        }

        private void UpdateView()
        {
            // Collapse-then-show hides the view whenever the app leaves a valid line-kind editing
            // state.
            Visibility = Visibility.Collapsed;
            if (IsValidMode())
            {
                Visibility = Visibility.Visible;
                InvalidateVisual();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam
                && ParamTypeHelper.IsLineKind(appStatus.EditParamType)
                && !IsPreviewMode;
        }

        protected override void DoRender(RenderTarget renderTarget)
        {
            // Clears to transparent so an ended stroke disappears.
            renderTarget.Clear(null);

            if (!IsValidMode()) return;
            if (_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0) return;
            RenderLineDrawingView(renderTarget);
        }

        private void RenderLineDrawingView(RenderTarget renderTarget)
        {
            LineParam editingLp = _lineEditMgr.NewLineParam;
            if (editingLp != null && editingLp.Length() > 3)
            {
                DrawLine(renderTarget, editingLp, true);
            }
        }

        private void DrawLine(RenderTarget renderTarget, LineParam lineParam, bool isEditingLine)
        {
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double renderViewMaxX = ActualWidth + 5;
            if (visibleOffsetPos < 0) return;

            // Starts at the rightmost node left of the visible offset, or at Begin, so hidden
            // nodes on the left are skipped but the segment entering the view is kept.
            LinkedListNode<LineParamNode> startNode = lineParam.GetMostRightNodePosLessThanX((int)visibleOffsetPos) ?? lineParam.Begin;
            // For the editing line, the first node is never drawn and the loop stops before
            // End.Previous. For example, with nodes N0..N5 only N1 to N3 are visited, and N1 pairs
            // with itself.
            if (isEditingLine && startNode == lineParam.Begin)
            {
                startNode = startNode.Next;
            }

            LinkedListNode<LineParamNode> curNode = startNode;
            RawVector2 p0 = GetRawVector2ByNode(curNode.Value, pixPerPos, visibleOffsetPos, ActualHeight);
            LineParamNode frontNode = curNode.Value;
            // One pixel expressed in position units; for example, 0.5 pixels per unit gives 2
            // units.
            double minPosDiff = 1.0 / pixPerPos;
            // One pixel expressed in value units, from the view height and LineKindInRange.
            double minValueDiff = 1.0 / (ActualHeight / ToolConstValues.LineKindInRange);

            LinkedListNode<LineParamNode> endNode = lineParam.End;
            if (isEditingLine) endNode = endNode.Previous;
            using (SolidColorBrush lineBrush = new SolidColorBrush(renderTarget, new RawColor4(1f, 1f, 1f, 1f)))
            {
                while (curNode != endNode)
                {
                    // Stops once a segment would start past the right edge plus 5 px; earlier
                    // segments may still cross the edge.
                    if (p0.X >= renderViewMaxX) break;
                    // Skips nodes within one pixel of the last drawn node on both axes. The
                    // position test is a signed difference, so any node at or left of it counts as
                    // near in position.
                    if (curNode.Value.Pos - frontNode.Pos <= minPosDiff &&
                        Math.Abs(curNode.Value.Value - frontNode.Value) <= minValueDiff)
                    {
                        curNode = curNode.Next;
                        continue;
                    }

                    RawVector2 p1 = GetRawVector2ByNode(curNode.Value, pixPerPos, visibleOffsetPos, ActualHeight);
                    renderTarget.DrawLine(p0, p1, lineBrush, 2.5f);

                    // Only drawn nodes become the new reference, so skipped nodes cannot chain
                    // into a long undrawn run.
                    p0 = p1;
                    frontNode = curNode.Value;
                    curNode = curNode.Next;
                }
            }
        }

        private RawVector2 GetRawVector2ByNode(LineParamNode node, double pixPerPos, double visibleOffsetPos, double actualHeight)
        {
            return new RawVector2()
            {
                X = (float)LineKindParamPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos),
                Y = (float)LineKindParamPointConverter.GetPointY(node.Value, actualHeight),
            };
        }

        protected override void HandleRenderException(Exception e)
        {
            // Render failures are logged instead of being rethrown.
            LogController.Instance.LogException(e);
        }
    }
}
