/*
 * Draws a translucent band across the parameter board while the user drags with the eraser tool,
 * then hands the result to LineKindMgr when the drag ends. On press it loads the active track's
 * edited line into _lineEditMgr as the original and sets the start node. Each move passes the node
 * under the cursor to UpdateNewPoint and redraws. Release commits NewLineParam only when its
 * Length() exceeds 3, then clears it. Controller events route through UpdateView, which shows the
 * view only for a line-kind parameter with the eraser tool.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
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
    /// “橡皮”框选区域视图
    /// </summary>
    public class LineKindEraserSelectBoard : FastRenderView
    {
        /// <summary>
        /// Set only by a press on this view, so move and release events do nothing unless the drag
        /// started here.
        /// </summary>
        private bool _isLeftMouseDown = false;
        /// <summary>
        /// When true, IsValidMode fails, so the view stays collapsed and draws nothing; the change
        /// takes effect on the next event that calls UpdateView.
        /// </summary>
        public bool IsPreviewMode { get; set; }
        /// <summary>
        /// Holds the original line and the in-progress new line between press and release; it is
        /// reused for every drag and cleared after each release.
        /// </summary>
        private readonly LineParamEditMgr _lineEditMgr = new LineParamEditMgr();
        private readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public LineKindEraserSelectBoard()
        {
            // Mode, parameter-type, input-mode and tool changes always call UpdateView, because
            // each can make the view valid or invalid.
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            AppController.RefreshEvent += AppController_RefreshEvent;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            AppController.ChangeToolTypeEvent += AppController_OnChangeToolTypeEvent;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;

            this.MouseLeftButtonDown += EraserSelectView_MouseLeftButtonDown;
            this.MouseMove += EraserSelectView_MouseMove;
            this.MouseLeftButtonUp += EraserSelectView_MouseLeftButtonUp;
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

        private void AppController_OnChangeToolTypeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            // Refresh, zoom and area changes only redraw an already visible view; a hidden view
            // stays hidden until a mode-type event makes it valid.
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

        private void EraserSelectView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capture keeps move and release events coming to this view even when the cursor
            // leaves its bounds.
            CaptureMouse();
            e.Handled = true;
            // Snapshots the current edited line on every press, so each drag works against the
            // latest committed state.
            _lineEditMgr.SetOriLineParam(LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(false));
            Point p = e.GetPosition(this);
            LineParamNode node = GetEraseNodeByPoint(p);
            // Clears first so points from a previous drag cannot leak into this one.
            _lineEditMgr.ClearNewPoints();
            _lineEditMgr.SetStartPoint(node);
            _isLeftMouseDown = true;
        }

        private void EraserSelectView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                Point p = e.GetPosition(this);
                LineParamNode node = GetEraseNodeByPoint(p);
                _lineEditMgr.UpdateNewPoint(node);
                UpdateView();
                e.Handled = true;
            }
        }
        
        private void EraserSelectView_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                ReleaseMouseCapture();
                e.Handled = true;

                var newLp = _lineEditMgr.NewLineParam;
                // A shorter result is discarded without editing the line.
                if (newLp.Length() > 3)
                {
                    LineKindMgr.Instance.EditLineKind(newLp);
                }

                // Cleared in both cases, so DoRender's Length check fails and the band disappears
                // on the redraw below.
                _lineEditMgr.ClearNewPoints();
                UpdateView();
            }
        }

        private LineParamNode GetEraseNodeByPoint(Point point)
        {
            return LineKindParamPointConverter.GetEraseNodeByPoint(point, _scrollZoomInfoProvider);
        }

        private void UpdateView()
        {
            // Collapses first so that any event leaving the view invalid hides it, which also
            // stops it from taking mouse input.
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
                   && appStatus.ToolType == ToolType.Eraser
                   && !IsPreviewMode;
        }

        protected override void DoRender(RenderTarget renderTarget)
        {
            // Clears to transparent so a stale band vanishes whenever nothing is drawn below.
            renderTarget.Clear(null);

            if (!IsValidMode()) return;
            if (_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0) return;

            LineParam nlp = _lineEditMgr.NewLineParam;

            if (nlp != null && nlp.Length() > 3)
            {
                RenderInEraseMode(renderTarget, nlp);
            }
        }

        private void RenderInEraseMode(RenderTarget renderTarget, LineParam lineParam)
        {
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            // The band runs from the first node of the new line to its last node.
            RawVector2 p1 = GetRawVector2ByNode(lineParam.Begin.Value, pixPerPos, visibleOffsetPos, this.ActualHeight);
            RawVector2 p2 = GetRawVector2ByNode(lineParam.Back, pixPerPos, visibleOffsetPos, this.ActualHeight);
            float minX = p1.X, maxX = p2.X;
            // The drag can go leftwards; for example, a start at x=200 and a cursor at x=80 give
            // minX=80 and maxX=200.
            if (p1.X > p2.X)
            {
                minX = p2.X;
                maxX = p1.X;
            }

            // The band always covers the full height, so only its horizontal extent comes from the
            // nodes.
            RawRectangleF rect = new RawRectangleF(minX, 0, maxX, (float)ActualHeight);
            // Brushes are created on each render and disposed right after drawing; both use 0.3
            // alpha.
            SolidColorBrush fillBrush = new SolidColorBrush(renderTarget, new RawColor4(0.6784314f, 0.84705883f, 0.9019608f, 0.3f));
            SolidColorBrush lineBrush = new SolidColorBrush(renderTarget, new RawColor4(0f, 0f, 1f, 0.3f));
            renderTarget.FillRectangle(rect, fillBrush);
            renderTarget.DrawRectangle(rect, lineBrush);
            fillBrush.Dispose();
            lineBrush.Dispose();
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
            // Render failures are logged here instead of being rethrown.
            LogController.Instance.LogException(e);
        }
    }
}
