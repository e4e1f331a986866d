/*
 * Draws the smoothed pitch curve, plus a translucent rectangle around the control-point area,
 * while pitch editing is in control-point input mode. Mode, zoom, edit-area and control-point
 * events all call UpdateView, which sets visibility and requests a redraw. OnRender asks
 * SmoothPitchCurveController for curve points across the visible position range and converts them
 * to pixels with the current scroll and zoom. It then strokes them as one open polyline. Pixel
 * points are written into a reused buffer before drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Model;
using SingingTool.Model.Line;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.SmoothPitchCurve
{
    public class SmoothPitchCurveView : Border
    {
        /// <summary>
        /// When true, IsValidMode is false, so the view neither shows nor draws.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        /// <summary>
        /// 避免频繁分配 List，优化画图性能。
        /// </summary>
        private List<Point> _drawPointBuf = new List<Point>();


        /// <summary>
        /// A 2 px white pen strokes the curve line.
        /// </summary>
        private Pen _penForCurve = new Pen(Brushes.White, 2);


        /// <summary>
        /// White fill at 0.2 opacity for the control-point area rectangle.
        /// </summary>
        private Brush _areaRectBrush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, 255, 255, 255))
        {
            Opacity = 0.2
        };

        /// <summary>
        /// A 1 px white outline with alpha 204 of 255, drawn around the area rectangle.
        /// </summary>
        private Pen _penForAreaRect = new Pen(new System.Windows.Media.SolidColorBrush(Color.FromArgb(204, 255, 255, 255)), 1);

        public SmoothPitchCurveView()
        {
            // Clips curve segments and the area rectangle that reach past the view's bounds.
            ClipToBounds = true;

            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;

            SmoothPitchCurveController.ChangePitchControlPointEvent += SmoothPitchCurveController_ChangePitchControlPointEvent;
            SmoothPitchCurveController.MovePitchControlPointEvent += SmoothPitchCurveController_MovePitchControlPointEvent;

            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;

        }

        private void BaseController_ChangeEditAreaEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }

        private void SmoothPitchCurveController_MovePitchControlPointEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }

        private void SmoothPitchCurveController_ChangePitchControlPointEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // The view is hidden first, and redrawn only when it becomes visible in a valid mode.
            this.Visibility = Visibility.Hidden;
            if (IsValidMode())
            {
                this.Visibility = Visibility.Visible;
                this.InvalidateVisual();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam &&
                appStatus.EditParamType == ParamType.Pitch &&
                appStatus.LineParamInputMode == LineParamInputMode.ControlPoint &&
                !IsPreviewMode;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rendering is skipped outside the valid mode and while either scroll offset is
            // negative.
            if (!IsValidMode() || _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0 || _scrollZoomInfoProvider.CurrentVerticalOffsetUnit < 0)
            {
                return;
            }

            base.OnRender(drawingContext);

            DrawNodesAreaRect(drawingContext);

            // The visible range runs from the truncated horizontal offset to the offset plus the
            // width in units. For example, an offset of 1000, a width of 800 px and 0.5 px per
            // unit give positions 1000 to 2600.
            int startPos = (int)_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            int endPos = startPos + (int)(ActualWidth / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());
            // Asks for points about 2 px apart. At 0.5 px per unit the step is 4 units, and above
            // 2 px per unit it truncates to 0.
            int minStep = (int)(2 / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());

            IList<LineParamNode> smoothPointList =
                SmoothPitchCurveController.Instance.GetSmoothCurvePointListInRange(startPos, endPos, minStep);

            // At least two points are needed to form a line segment.
            if (smoothPointList.Count <= 1)
            {
                return;
            }

            IList<Point> drawingPointList = GetDrawingPointList(smoothPointList);
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = streamGeometry.Open())
            {
                // The figure is open and unfilled, so only the pen stroke shows and the brush
                // paints nothing. All points are stroked as one polyline.
                ctx.BeginFigure(drawingPointList[0], false, false);
                ctx.PolyLineTo(drawingPointList, true, false);
            }
            drawingContext.DrawGeometry(Brushes.Red, _penForCurve, streamGeometry);
        }

        private void DrawNodesAreaRect(DrawingContext dc)
        {
            Rect rect = SmoothPitchCurveController.Instance.GetAllNodesAreaRectExpandedForButtons(_scrollZoomInfoProvider);

            if (!rect.IsEmpty)
            {
                dc.DrawRectangle(_areaRectBrush, _penForAreaRect, rect);
            }
        }

        private IList<Point> GetDrawingPointList(IList<LineParamNode> pointList)
        {
            // The buffer only grows. Existing slots are overwritten first, then extra points are
            // appended. For example, with a buffer of 5 and a list of 8, five points are
            // overwritten and three appended. With a list of 3, three are overwritten and the
            // other two stay unused.
            int countDiff = pointList.Count - _drawPointBuf.Count;
            int sameCount = Math.Min(pointList.Count, _drawPointBuf.Count);
            Point drawPoint = new Point(0, 0);
            double horPixPerUnit = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double verPixPerUnit = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double horUnitOffset = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double verUnitOffset = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
            for (int i = 0; i < sameCount; ++i)
            {
                // Point is a struct, so assigning drawPoint stores a copy in each slot, and
                // reusing one local variable is enough.
                drawPoint.X = PitchPointConverter.GetPointX(pointList[i].Pos, horPixPerUnit, horUnitOffset);
                drawPoint.Y = PitchPointConverter.GetPointY(pointList[i].Value, verPixPerUnit, verUnitOffset);
                _drawPointBuf[i] = drawPoint;
            }

            if (countDiff > 0)
            {
                for (int i = 0; i < countDiff; ++i)
                {
                    LineParamNode node = pointList[i + sameCount];
                    drawPoint.X = PitchPointConverter.GetPointX(node.Pos, horPixPerUnit, horUnitOffset);
                    drawPoint.Y = PitchPointConverter.GetPointY(node.Value, verPixPerUnit, verUnitOffset);
                    _drawPointBuf.Add(drawPoint);
                }
            }

            // Returns a new list holding only the first pointList.Count entries, so stale points
            // left beyond that count are not drawn.
            return _drawPointBuf.GetRange(0, pointList.Count);
        }
    }
}
