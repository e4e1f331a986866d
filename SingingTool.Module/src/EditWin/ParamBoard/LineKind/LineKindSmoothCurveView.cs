/*
 * Draws the smoothed curve of a line-type parameter while it is edited in control-point input
 * mode, over a translucent rectangle that bounds all nodes. Controller events for mode, parameter
 * type, control points, zoom and scroll all go through UpdateView, which shows and redraws the
 * view only in that mode. OnRender asks SmoothLineKindController for curve samples covering the
 * visible width at a spacing of about two pixels. It converts them to screen points in a reusable
 * buffer and draws them as an open polyline.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    //折れ線 曲線 手書き入力モードの場合の描画用View

    public class LineKindSmoothCurveView : Border
    {

        /// <summary>
        /// When true, IsValidMode fails, so the view stays hidden and draws nothing.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        /// <summary>
        /// Reused across renders. It grows to the largest sample count seen and never shrinks.
        /// </summary>
        private List<Point> _drawPointBuf = new List<Point>();
        private Pen _penForCurve = new Pen(Brushes.White, 2);
        private readonly Brush _areaRectBrush = new SolidColorBrush(Color.FromArgb(255, 190, 190, 190)) { Opacity = 0.2 };
        private readonly Pen _penForAreaRect = new Pen(new SolidColorBrush(Color.FromArgb(204, 255, 255, 255)), 1);


        public LineKindSmoothCurveView()
        {
            ClipToBounds = true;


            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            SmoothLineKindController.ChangeLineKindControlPointEvent += SmoothLineKindController_ChangeLineKindControlPointEvent;
            SmoothLineKindController.MoveLineKindControlPointEvent += SmoothLineKindController_MoveLineKindControlPointEvent;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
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

        private void SmoothLineKindController_ChangeLineKindControlPointEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void SmoothLineKindController_MoveLineKindControlPointEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // The view collapses first, so every mode other than the valid one ends up hidden.
            Visibility = Visibility.Collapsed;
            if (IsValidMode())
            {
                Visibility = Visibility.Visible;
                InvalidateVisual();
            }
        }

        private bool IsValidMode()//折れ線モードで、折れ線入力モードが曲線モードの場合はtrue
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam &&
                ParamTypeHelper.IsLineKind(appStatus.EditParamType) &&
                appStatus.LineParamInputMode == LineParamInputMode.ControlPoint &&
                !IsPreviewMode;
        }


        protected override void OnRender(DrawingContext drawingContext)
        {
            // Rendering is also skipped while either scroll offset is negative.
            if (!IsValidMode() || _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0 || _scrollZoomInfoProvider.CurrentVerticalOffsetUnit < 0)
            {
                return;
            }


            base.OnRender(drawingContext);

            DrawNodesAreaRect(drawingContext);



            // Range in position units. Example: an offset of 100.7 and 0.5 px per unit on an 800
            // px wide view give minPos 100 and maxPos 100 + 1600 = 1700.
            int minPos = (int)_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            int maxPos = minPos + (int)(ActualWidth / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());
            // Spacing of about 2 px: at 0.5 px per unit it is 4 units. Above 2 px per unit the
            // cast truncates it to 0.
            int posInterval = (int)(2 / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());

            IList<LineParamNode> list = SmoothLineKindController.Instance.GetSmoothCurvePointListInRange(minPos, maxPos, posInterval);
            // A polyline needs at least two points, so one sample or none draws only the node
            // rectangle.
            if (list.Count > 1)
            {
                //描画用座標リストを更新し描画する

                IList<Point> points = GetDrawingPointList(list);

                StreamGeometry geometryForCurve = new StreamGeometry();
                using (StreamGeometryContext context = geometryForCurve.Open())
                {
                    // The figure is neither filled nor closed, so the red fill brush has no effect
                    // and only the white 2 px pen shows.
                    context.BeginFigure(points[0], false, false);
                    context.PolyLineTo(points, true, false);
                }
                drawingContext.DrawGeometry(Brushes.Red, _penForCurve, geometryForCurve);

            }

        }

        private void DrawNodesAreaRect(DrawingContext dc)
        {
            // The controller computes the rectangle from all nodes, expanded to make room for
            // their buttons. An empty rect means there is nothing to frame.
            Rect rect = SmoothLineKindController.Instance.GetAllNodesAreaRectExpandedForButtons(_scrollZoomInfoProvider, ActualHeight);

            if (!rect.IsEmpty)
            {
                dc.DrawRectangle(_areaRectBrush, _penForAreaRect, rect);
            }

        }

        private IList<Point> GetDrawingPointList(IList<LineParamNode> pointList)//描画用座標リストを更新しそのbufferをrangeで切り出して返す
        {
            // Positive when this sample list is longer than the buffer, and those extra entries
            // are appended below.
            int addCnt = pointList.Count - _drawPointBuf.Count;


            int minCnt = Math.Min(pointList.Count, _drawPointBuf.Count);
            Point bufPoint = new Point(0, 0);

            double horizPixPerUnit = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double horizOffset = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;

            // Overwrites the buffer slots that already exist. Point is a struct, so each
            // assignment stores a copy of bufPoint.
            for (int i = 0; i < minCnt; i++)
            {
                bufPoint.X = LineKindParamPointConverter.GetPointX(pointList[i].Pos, horizPixPerUnit, horizOffset);
                bufPoint.Y = LineKindParamPointConverter.GetPointY(pointList[i].Value, ActualHeight);
                _drawPointBuf[i] = bufPoint;
            }

            // Example: a buffer of 100 and 120 samples overwrites 100 slots and appends 20. A
            // buffer of 100 and 80 samples overwrites 80 slots and leaves 20 stale ones.
            if (addCnt > 0)
            {
                for (int i = 0; i < addCnt; i++)
                {
                    LineParamNode p = pointList[i + minCnt];
                    bufPoint.X = LineKindParamPointConverter.GetPointX(p.Pos, horizPixPerUnit, horizOffset);
                    bufPoint.Y = LineKindParamPointConverter.GetPointY(p.Value, ActualHeight);

                    _drawPointBuf.Add(bufPoint);
                }
            }



            // GetRange returns a new list holding only the first pointList.Count points, so stale
            // entries beyond that are never drawn.
            return _drawPointBuf.GetRange(0, pointList.Count);
        }

    }
}
