/*
 * Shows the pitch curve in one of two roles chosen at construction: the committed base curve with
 * edits merged in, or the stroke being drawn. In the EditingPitch role, a left-button press
 * captures the mouse and starts a stroke in a LineParamEditMgr. Each move feeds it according to
 * the current tool, and the release hands the result to PitchParamController.EditPitchLine when it
 * holds more than three nodes. App, zoom, edit-area and pitch events all end in UpdateView, which
 * sets visibility and hit testing and asks for a redraw. DoRender then draws by role, but only
 * once the scroll/zoom offsets are non-negative.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Const;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch
{
    /// <summary>
    /// 关于音高线的视图，控制音高点的显示和编辑。
    /// </summary>
    class PitchParamLineView : PitchLinePainterView
    {
        /// <summary>
        /// Each instance shows either the committed base-plus-merged curve or the stroke in
        /// progress, as chosen by Type. Only the EditingPitch instance handles the mouse.
        /// </summary>
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        /// <summary>
        /// Holds the stroke. Its original line is set on each button-down, and its NewLineParam is
        /// read both by rendering and by the commit on button-up.
        /// </summary>
        private LineParamEditMgr _lineEditMgr = new LineParamEditMgr();
        /// <summary>
        /// Set only after a stroke has started. Move and up events are ignored without it, so a
        /// release with no matching press does nothing.
        /// </summary>
        private bool _isLeftMouseDown = false;
        /// <summary>
        /// Fixed in the constructor; it decides both the mouse wiring and which branch DoRender
        /// takes.
        /// </summary>
        private Type _type;
        /// <summary>
        /// When true, IsValidMode is false, so this view stays hidden and DoRender draws nothing.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        public enum Type
        {
            BaseAndMergedPitch, EditingPitch
        }

        public PitchParamLineView(Type type)
        {
            _type = type;
            // Keeps the stroke and the erase band inside the view; DrawLine deliberately goes up
            // to 5 px past the right edge.
            ClipToBounds = true;
            // Both roles make all seven subscriptions, and each handler leads only to UpdateView.
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.RefreshEvent += AppController_RefreshEvent;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            PitchParamController.ChangePitchEvent += PitchParamController_ChangePitchEvent;

            if (type == Type.EditingPitch)
            {
                MouseLeftButtonDown += PitchParamView_MouseLeftButtonDown;
                MouseMove += PitchParamView_MouseMove;
                MouseLeftButtonUp += PitchParamView_MouseLeftButtonUp;
                // A second gate besides the handler wiring: MouseLeftButtonDown does nothing
                // unless this is set, and only the EditingPitch instance sets it.
                IsEditing = true;
            }
            else
            {
                // Only the static curve is rendered asynchronously. The editing layer redraws on
                // every mouse move.
                IsAsyncRenderMode = true;
            }
        }
        /// <summary>
        /// Redraws unconditionally, because UpdateView is also what makes a hidden view visible
        /// again after a mode change.
        /// </summary>
        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private bool IsEditing { get; set; }

        #region 事件
        private void PitchParamView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                // Ends the capture taken in MouseLeftButtonDown.
                this.ReleaseMouseCapture();
                e.Handled = true;

                LineParam newLineParam = _lineEditMgr.NewLineParam;
                // Lengths of 3 or fewer count as no edit, because both ends hold uneditable
                // abnormal points (see RenderEditingPitchView).
                if (newLineParam.Length() > 3)
                {
                    PitchParamController.Instance.EditPitchLine(newLineParam);
                }
                // Pending points are cleared after the stroke is saved, so the editing layer goes
                // blank again.
                _lineEditMgr.ClearNewPoints();
                UpdateView();
            }
        }

        private void PitchParamView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                Point point = e.GetPosition(this);
                // Pencil calls AddNewPoint on every move, while Line and Eraser call
                // UpdateNewPoint with the current position; the Eraser converts the point with
                // GetEraseNodeByPoint. Any other tool adds nothing, but the view still redraws.
                switch (PitchParamController.Instance.AppStatus.ToolType)
                {
                    case ToolType.Pencil:
                        _lineEditMgr.AddNewPoint(GetNodeByPoint(point));
                        break;
                    case ToolType.Line:
                        _lineEditMgr.UpdateNewPoint(GetNodeByPoint(point));
                        break;
                    case ToolType.Eraser:
                        _lineEditMgr.UpdateNewPoint(GetEraseNodeByPoint(point));
                        break;
                }
                // The editing layer is not async, so redrawing here shows the stroke as the mouse
                // moves.
                UpdateView();
                e.Handled = true;
            }
        }

        private void PitchParamView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsEditing)
            {
                // The capture keeps move and up events coming to this view even after the cursor
                // leaves it, so every stroke gets its button-up.
                this.CaptureMouse();
                e.Handled = true;
                // Every stroke starts from the track's current edited curve.
                _lineEditMgr.SetOriLineParam(PitchParamController.Instance.GetEditedPitchLineInActiveSingingTrack());
                Point point = e.GetPosition(this);
                LineParamNode node;
                // The start node uses the same conversion that later moves use for the chosen
                // tool.
                if (PitchParamController.Instance.AppStatus.ToolType != ToolType.Eraser)
                    node = GetNodeByPoint(point);
                else
                    node = GetEraseNodeByPoint(point);
                // Points are cleared before the start point is set, so a new stroke never carries
                // over points from an earlier one.
                _lineEditMgr.ClearNewPoints();
                _lineEditMgr.SetStartPoint(node);
                _isLeftMouseDown = true;
            }
        }
        #endregion

        #region 辅助函数
        private LineParamNode GetNodeByPoint(Point point)
        {
            return PitchPointConverter.GetNodeByPoint(point, _scrollZoomInfoProvider);
        }

        private LineParamNode GetEraseNodeByPoint(Point point)
        {
            return PitchPointConverter.GetEraseNodeByPoint(point, _scrollZoomInfoProvider);
        }

        /// <summary>
        /// Same mapping as GetPointByNode in the base class, but it returns unscaled float
        /// coordinates for direct Direct2D use.
        /// </summary>
        private RawVector2 GetRawVector2ByNode(LineParamNode node, double pixPerPos, double visibleOffsetPos,
                              double pixPerKey, double visibleOffsetKey)
        {
            RawVector2 point = new RawVector2();
            point.X = (float)PitchPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos);
            point.Y = (float)PitchPointConverter.GetPointY(node.Value, pixPerKey, visibleOffsetKey);
            return point;
        }

        private void PitchParamController_ChangePitchEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }
        #endregion

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        #region 渲染
        /// <summary>
        /// The view is hidden first and shown only in a valid mode. In Absolute or Relative input
        /// mode it stays visible but stops taking mouse input.
        /// </summary>
        private void UpdateView()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // Events that only redraw when Visible depend on this: once hidden, they no longer
            // redraw until a mode event calls UpdateView.
            this.Visibility = Visibility.Hidden;
            if (IsValidMode())
            {
                // Reset to true on every valid update, so leaving a vibrato mode makes the view
                // take mouse input again.
                this.IsHitTestVisible = true;
                // In the two vibrato input modes the curve stays visible, but this view gets no
                // mouse events.
                if (appStatus.LineParamInputMode == LineParamInputMode.VibratoEditSelect ||
                    appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview)
                {
                    this.IsHitTestVisible = false;
                }
                this.Visibility = Visibility.Visible;
                this.InvalidateVisual();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // Valid only in parameter edit mode with Pitch as the edited parameter, and never for
            // a preview instance.
            return appStatus.EditMode == EditMode.EditParam
                   && appStatus.EditParamType == ParamType.Pitch && !IsPreviewMode;
        }

        /// <summary>
        /// Shades the full-height band between the stroke's first and last X. This works in either
        /// drag direction.
        /// </summary>
        private void RenderInEraseMode(RenderTarget renderTarget, LineParam lineParam)
        {
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double visibleOffsetKey = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;

            // Only the X of the first and last nodes is used. For example, begin X 120 and last X
            // 80 give a full-height band from 80 to 120.
            RawVector2 begin = GetRawVector2ByNode(
                lineParam.Begin.Value, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
            RawVector2 end = GetRawVector2ByNode(
                lineParam.Back, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
            float minX, maxX;
            if (begin.X <= end.X)
            {
                minX = begin.X;
                maxX = end.X;
            }
            else
            {
                minX = end.X;
                maxX = begin.X;
            }
            // The brush is made and disposed on every call, drawn at 0.3 alpha.
            SolidColorBrush solidColorBrush = new SolidColorBrush(renderTarget, new RawColor4(
                155 / 255f,
                155 / 255f,
                155 / 255f,
                0.3f));
            RawRectangleF rect = new RawRectangleF(minX,0,maxX,(float)this.ActualHeight);
            renderTarget.FillRectangle(rect,solidColorBrush);
            solidColorBrush.Dispose();
        }

        /// <summary>
        /// Walks from the node just left of the view, skips nodes within one pixel of the last
        /// drawn node, and draws white 2.5 px segments. For an editing stroke A,B,C,D,E it starts
        /// at B, whose first pass is skipped because its differences are zero. C then draws B to C,
        /// D draws C to D, and the loop stops at E.
        /// </summary>
        private void DrawLine(RenderTarget renderTarget, LineParam lineParam, bool isEditingLine)
        {
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double visibleOffsetKey = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
            // The extra 5 px lets the segment that crosses the right edge be drawn, and the view's
            // clipping trims it.
            double visibleMaxX = this.ActualWidth + 5;

            if (visibleOffsetPos < 0 || visibleOffsetKey < 0)
                return;  //_scrollZoomInfoProvider的初始值为-1。

            // When no node lies left of the offset, the walk starts from Begin.
            var currentNode = lineParam.GetMostRightNodePosLessThanX((int)visibleOffsetPos)
                              ?? lineParam.Begin;   //偶尔会出现lineParam只有一个点的情况。
            // While editing, the first and last nodes are the anchors added at both ends, so they
            // are not drawn.
            if (isEditingLine && currentNode == lineParam.Begin)
            {
                //编辑状态时，跳过第一个点
                currentNode = currentNode.Next;
            }
            var currentPoint = GetRawVector2ByNode(
                                   currentNode.Value, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
            RawVector2 nextPoint = currentPoint;
            LineParamNode lastNode = currentNode.Value;
            // These one-pixel thresholds in position and pitch units thin out near-duplicate
            // nodes, the same way BuildScaledPointList does.
            double minPosDiff = 1 / pixPerPos;
            double minPitchDiff = 1 / (pixPerKey / ToolConstValues.PitchSizePerKey);

            var lastNodeForDraw = lineParam.End;
            if (isEditingLine)
            {
                //编辑状态时，跳过最后一个点
                lastNodeForDraw = lastNodeForDraw.Previous;
            }
            SolidColorBrush solidColorBrush = new SolidColorBrush(renderTarget, new RawColor4(
                1f,
                1f,
                1f,
                1));
            for (; currentNode != lastNodeForDraw; currentNode = currentNode.Next)
            {
                // The test uses the last drawn point, so one segment past visibleMaxX is still
                // drawn.
                if (currentPoint.X >= visibleMaxX)
                    break;

                //连续的直流点不需要绘制，只保留直线的头尾点。
                if (currentNode.Value.Pos - lastNode.Pos <= minPosDiff 
                    && Math.Abs(currentNode.Value.Value - lastNode.Value) <= minPitchDiff)
                    continue;

                nextPoint = GetRawVector2ByNode(
                    currentNode.Value, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
                renderTarget.DrawLine(currentPoint, nextPoint, solidColorBrush, 2.5f);
                currentPoint = nextPoint;
                lastNode = currentNode.Value;
            }
            solidColorBrush.Dispose();
        }

        private void RenderEditingPitchView(RenderTarget renderTarget)
        {
            LineParam newLineParam = _lineEditMgr.NewLineParam;
            // If there is no stroke yet, nothing is drawn. 3 means only the uneditable abnormal
            // points at the two ends exist.
            if (newLineParam == null || newLineParam.Length() <= 3)
            {
                //若无编辑则不显示音高线。3表示两头存在不可编辑的abnormal线
                return;
            }
            // Pencil and Line strokes are drawn as a curve, while an eraser stroke is shown only
            // as the shaded band it covers.
            if (PitchParamController.Instance.AppStatus.ToolType != ToolType.Eraser)
            {
                DrawLine(renderTarget, newLineParam, true);
            }
            else
            {
                RenderInEraseMode(renderTarget, newLineParam);
            }
        }


        protected override void DoRender(RenderTarget renderTarget)
        {
            // The layer is cleared before any check, so leaving pitch mode or an uninitialised
            // provider never leaves a stale curve on screen.
            renderTarget.Clear(null);
            if (!IsValidMode())
            {
                return;
            }
            // The offsets start at -1 until the scroll/zoom provider is set up, and drawing is
            // skipped until then.
            if (_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0
                || _scrollZoomInfoProvider.CurrentVerticalOffsetUnit < 0)
                return;  //Provider初始值为-1.

            // BaseAndMergedPitch draws the dashed base with the solid merged curve over it;
            // EditingPitch draws only the pending stroke.
            switch (_type)
            {
                case Type.BaseAndMergedPitch:
                    RenderBaseAndMergedPitchView(renderTarget);
                    break;
                case Type.EditingPitch:
                    RenderEditingPitchView(renderTarget);
                    break;
            }
        }

        protected override void HandleRenderException(Exception e)
        {
            // Exceptions passed in by the render path are written to the log.
            LogController.Instance.LogException(e);
        }
        #endregion
    }
}
