/*
 * Draws the active singing track's line-kind parameter curve with Direct2D. It appears as a
 * stroked line for the parameter being edited, or as a faint filled area when showing a preview
 * parameter. Controller events call UpdateView, which sets Visibility from the edit mode, the edit
 * and preview parameter types and IsPreviewMode, then asks for a redraw. DoRender checks the mode
 * again and runs RenderEditedLineView, which thins the model's nodes into a list of integer-scaled
 * pixel points. FillGeometrySink turns that list into a path clipped to the view's width, and the
 * line or fill routine draws it.
 */
using System.Collections.Generic;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;
using System.Windows;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using SingingTool.Controller.Util;
using System;
using SingingTool.Model.Line;
using SharpDX;
using SingingTool.Helper;
using SingingTool.Const;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    public class EditedLineKindParamView : FastRenderView
    {
        /// <summary>
        /// Selects between the editing rendering (stroked line) and the preview rendering (filled
        /// area), and which parameter type decides visibility; it is read on every update and
        /// render.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        /// <summary>
        /// Supplies the horizontal zoom (pixels per position unit) and the scroll offset in
        /// position units that map node positions to pixels.
        /// </summary>
        private readonly IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        public EditedLineKindParamView()
        {
            // Clipping keeps the stroke and fill inside the control, because the point list
            // deliberately reaches a few pixels past both edges.
            this.ClipToBounds = true;
            // Mode and parameter-type changes always re-evaluate visibility, even while the view
            // is hidden.
            AppController.ChangeEditModeEvent += new EventHandler<ToolEventArgs>(AppController_ChangeEditModeEvent);
            AppController.ChangeEditParamType += new EventHandler<ToolEventArgs>(AppController_ChangeEditParamType);
            AppController.ChangePreviewParamType += new EventHandler<ToolEventArgs>(AppController_ChangePreviewParamType);
            AppController.RefreshEvent += new EventHandler<ToolEventArgs>(AppController_RefreshEvent);
            AppController.ChangeLineParamInputMode += new EventHandler<ToolEventArgs>(AppController_ChangeLineParamInputMode);
			
			// These and the remaining handlers below act only while the view is visible, so they
			// can never make a hidden view appear; only the four handlers above can.
			BaseController.ChangeEditWinZoomEvent += new EventHandler<ToolEventArgs>(BaseController_ChangeEditWinZoomEvent);
            BaseController.ChangeEditAreaEvent += new EventHandler<ToolEventArgs>(BaseController_ChangeEditAreaEvent);


            VolumeController.ChangeVolumeEvent += new EventHandler<ToolEventArgs>(VolumeController_OnChangeVolumeEvent);
            BreathController.ChangeBreathEvent += new EventHandler<ToolEventArgs>(BreathController_OnChangeBreathEvent);
            GenderController.ChangeGenderEvent += new EventHandler<ToolEventArgs>(GenderController_OnChangeGenderEvent);
        }
        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangePreviewParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
		
		 private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void VolumeController_OnChangeVolumeEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }
        private void BreathController_OnChangeBreathEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }

        private void GenderController_OnChangeGenderEvent(object sender, ToolEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                UpdateView();
            }
        }


        /// <summary>
        /// Visibility is set to Hidden first and switched to Visible only when every condition
        /// holds, so any early return leaves the view hidden. In preview mode the type must be
        /// line-kind and differ from the edited type, so previewing the type already being edited
        /// stays hidden. In editing mode a line-kind edited type is enough.
        /// </summary>
        private void UpdateView()
        {
            Visibility = Visibility.Hidden;
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.EditMode != EditMode.EditParam)
            {
                return;
            }
            if (IsPreviewMode)
            {
                if (appStatus.PreviewParamType != appStatus.EditParamType
                    && ParamTypeHelper.IsLineKind(appStatus.PreviewParamType))
                {
                    Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (ParamTypeHelper.IsLineKind(appStatus.EditParamType))
                {
                    Visibility = Visibility.Visible;
                }
            }

            if (Visibility == Visibility.Visible)
            {
                // A redraw is requested only when the view ends up visible.
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Pixel coordinates are multiplied by this factor and truncated to int to fit
        /// LineParamNode's integer constructor while keeping a tenth of a pixel; FillGeometrySink
        /// divides by it again. For example, X = 123.47 px is stored as 1234 and drawn at 123.4 px.
        /// </summary>
        private double _drawingXYtoIntScale = 10;  //将屏幕坐标转换为程序内数据坐标的难度
        protected override void DoRender(SharpDX.Direct2D1.RenderTarget renderTarget)
        {
            // A null clear colour leaves the target transparent, so an invalid mode shows nothing
            // rather than an old curve.
            renderTarget.Clear(null);

            if (!IsValidMode())
            {
                return;
            }

            RenderEditedLineView(renderTarget);
        }


        /// <summary>
        /// Unlike UpdateView, the preview branch here does not require the preview type to differ
        /// from the edited type; it only checks that the relevant type is line-kind.
        /// </summary>
        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.EditMode != EditMode.EditParam)
            {
                return false;
            }
            if (IsPreviewMode)
            {
                if (ParamTypeHelper.IsLineKind(appStatus.PreviewParamType))
                {
                    return true;
                }
            }
            else
            {
                if (ParamTypeHelper.IsLineKind(appStatus.EditParamType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the node list for the active singing track from LineKindMgr, passing IsPreviewMode
        /// through, and thins it into scaled points. It then strokes those points when editing or
        /// fills below them in preview.
        /// </summary>
        private void RenderEditedLineView(RenderTarget renderTarget)
        {
            LineParam inLineParam = LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(IsPreviewMode);
            LineParam scaledPointList = new LineParam();//只含有要显示的点，是经过数学简化与 屏幕坐标放缩后的数据
            BuildScaledPointList(inLineParam, scaledPointList);
            
            if (!IsPreviewMode)
            {
                DrawScaledPointList(renderTarget, scaledPointList);
            }
            else
            {
                DrawPreviewPointBackground(renderTarget, scaledPointList);
            }
        }
        /// <summary>
        /// 生成显示列表，储存在scaledPointList中。
        /// </summary>
         private void BuildScaledPointList(LineParam inLineParam, LineParam scaledPointList)
        {
		    // The list is cleared first, and a negative scroll offset leaves it empty; both draw
		    // methods then return without drawing because they need at least two points.
		    scaledPointList.Clear();
			
			double pixPerTick = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double visibleOffsetTick = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
			
			// Points are kept until one lies 3 px past the right edge, so the last segment crosses
			// the edge and can be clipped by interpolation.
			double visibleWidth = ActualWidth + 3;
			if (visibleOffsetTick < 0)
			{
				return;
			}
            // Looks up the start node at 3 px left of the visible start, where 3 / pixPerTick
            // turns pixels into position units, so the first segment enters from off-screen. With
            // pixPerTick 0.5 and offset 1000, the lookup position is 1000 - 6 = 994.
            LinkedListNode<LineParamNode> currentNode = inLineParam.GetMostRightNodePosLessThanX((int)(visibleOffsetTick - 3 / pixPerTick));  //起始显示的结点位置
            RawVector2 preRawVec = GetRawVector2ByNode(currentNode.Value, pixPerTick, visibleOffsetTick, ActualHeight);
            // The first node is always stored even when it lies left of the view; FillGeometrySink
            // moves it onto x = 0.
            LineParamNode pre = new LineParamNode((int)(preRawVec.X * _drawingXYtoIntScale), (int)(preRawVec.Y * _drawingXYtoIntScale));
            scaledPointList.PushBack(pre);
            // Thinning compares against this model node (not its scaled point), so distances are
            // measured in model units.
            LineParamNode lastKeptNode = currentNode.Value;
            // Both thresholds are about one pixel: minPosDiff is one pixel in position units, and
            // minValueDiff is the value span of one pixel of height. With pixPerTick 0.5, a node
            // is skipped if it is at most 2 units right of the last kept node and also within
            // minValueDiff of its value.
            double minPosDiff = 1 / pixPerTick;
            double minValueDiff = 1 / (ActualHeight / ToolConstValues.LineKindInRange);
            // The loop starts at the start node again; on that first pass it equals lastKeptNode,
            // both differences are 0, so it is skipped rather than stored twice. The node equal to
            // inLineParam.End is never added.
            for (var itr = inLineParam.End; currentNode != itr; currentNode = currentNode.Next)
            {
                // preRawVec is the last kept point, so the break comes only after one point at or
                // beyond visibleWidth has been stored.
                if (preRawVec.X >= visibleWidth)
                {
                    break;
                }
                // A node is dropped only when it is close in both position and value, so a large
                // value jump within one pixel is still kept.
                if (currentNode.Value.Pos - lastKeptNode.Pos <= minPosDiff && Math.Abs(currentNode.Value.Value - lastKeptNode.Value) <= minValueDiff)
                {
                    continue;
                }
                RawVector2 rawVector2 = GetRawVector2ByNode(currentNode.Value, pixPerTick, visibleOffsetTick, ActualHeight);
                LineParamNode scaledPoint = new LineParamNode((int)(rawVector2.X * _drawingXYtoIntScale), (int)(rawVector2.Y * _drawingXYtoIntScale));
                scaledPointList.PushBack(scaledPoint);
                preRawVec = rawVector2;
                lastKeptNode = currentNode.Value;
            }
        }

        private void DrawScaledPointList(RenderTarget renderTarget, LineParam scaledPointList, float alpha = 1.0f)
        {
            // FillGeometrySink reads the first two points without checking, so fewer than two
            // means nothing is drawn.
            if (scaledPointList.Length() < 2)
            {
                return;
            }

            using (var preRenderGeometry = new PathGeometry(D2DFactory))
            {
                using (var pathGeometrySink = preRenderGeometry.Open())
                {
                    // A hollow figure left open gives a plain polyline with no closing edge and no
                    // fill.
                    FillGeometrySink(pathGeometrySink, scaledPointList, FigureBegin.Hollow);
    
                    pathGeometrySink.EndFigure(FigureEnd.Open);
                    pathGeometrySink.Close();
    
                    // Near-white stroke; only the default alpha of 1 is used in this file.
                    RawColor4 borderColor = new RawColor4(248f / 255f, 248f / 255f, 1, alpha);  //注意，这个是0到1之间的浮点数
                    // A new brush is made on each render and disposed right after the stroke.
                    SolidColorBrush borderBrush = new SolidColorBrush(renderTarget, borderColor);
    
                    renderTarget.DrawGeometry(preRenderGeometry, borderBrush, 1.5f);
                    borderBrush.Dispose();
                }
            }
        }
	
        /// <summary>
        /// 绘制背景图
        /// </summary>
        /// <param name="renderTarget"></param>
        /// <param name="scaledPointList"></param>
        private void DrawPreviewPointBackground(RenderTarget renderTarget, LineParam scaledPointList)
        {
            if(scaledPointList.Length() <2)
            {
                return;
            }
            
            using (var preRenderGeometry = new PathGeometry(D2DFactory))
            {
                using (var pathGeometrySink = preRenderGeometry.Open())
                {
                    // FillGeometrySink returns the last point it added, the rightmost point of the
                    // curve, with X at most ActualWidth after clipping.
                    RawVector2 topLeft = FillGeometrySink(pathGeometrySink, scaledPointList,FigureBegin.Filled);
                    // The fill is closed from the last point down to the bottom edge.
                    pathGeometrySink.AddLine(new RawVector2(topLeft.X, (float)ActualHeight));
                    // Then the outline runs along the bottom to x = 0. EndFigure with Closed adds
                    // the last edge back to the first curve point, which sits at x = 0 when the
                    // curve starts off-screen.
                    pathGeometrySink.AddLine(new RawVector2(0, (float)ActualHeight));

                    pathGeometrySink.EndFigure(FigureEnd.Closed);
                    pathGeometrySink.Close();

                    RawColor4 borderColor = new RawColor4(220f / 255f, 220f / 255f, 220f / 255f, 1);  //注意，这个是0到1之间的浮点数
                    // Opacity 0 makes the outline stroke fully transparent, so only the fill drawn
                    // below is seen.
                    BrushProperties borderBrushProps = new BrushProperties { Opacity = 0 };
                    SolidColorBrush borderBrush = new SolidColorBrush(renderTarget, borderColor, borderBrushProps);

                    {
                        //预览底图边
                        renderTarget.DrawGeometry(preRenderGeometry, borderBrush);
                    }
                    {
                        //预览底图
                        var fillBrush = new SolidColorBrush(renderTarget, borderColor, new BrushProperties { Opacity = 0.2f });
                        // The same grey at 20% opacity forms the faint preview area.
                        renderTarget.FillGeometry(preRenderGeometry, fillBrush);
                        fillBrush.Dispose();
                    }
                    borderBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Needs at least two points. Divides stored points by _drawingXYtoIntScale to get pixels
        /// back, and starts the figure at the first point, moved onto x = 0 by interpolation when
        /// it lies at or left of the edge. A line is added to each following point, and any point
        /// at or past ActualWidth is clipped to the edge. Returns the last point added.
        /// </summary>
        private RawVector2 FillGeometrySink(GeometrySink sink, LineParam scaledPointList,FigureBegin figureBegin)
        {
            var itr = scaledPointList.Begin;
            var nextItr = itr.Next;
            RawVector2 pre = new RawVector2((float)(itr.Value.Pos / _drawingXYtoIntScale), (float)(itr.Value.Value / _drawingXYtoIntScale));
            RawVector2 cur = new RawVector2((float)(nextItr.Value.Pos / _drawingXYtoIntScale), (float)(nextItr.Value.Value / _drawingXYtoIntScale));
            if (pre.X <= 0)
            {
                pre = GetInterpolatePointInRowVector2(pre, cur, 0);
            }
            sink.BeginFigure(pre, figureBegin);
            float showWidth = (float)ActualWidth;
            for (; ; )
            {
                if (cur.X >= showWidth)
                {
                    // Replaces the point with the crossing at x = showWidth, interpolated from the
                    // previous point, so the line ends exactly at the edge.
                    cur = GetInterpolatePointInRowVector2(pre, cur, showWidth);
                }
                sink.AddLine(cur);
                pre = cur;
                nextItr = nextItr.Next;
                // cur is loaded from the next node before the End check, so the End node's value
                // is read but never drawn.
                cur.X = (float)(nextItr.Value.Pos / _drawingXYtoIntScale);
                cur.Y = (float)(nextItr.Value.Value / _drawingXYtoIntScale);
                if (nextItr == scaledPointList.End)
                {
                    return pre;
                }
            }
        }

        /// <summary>
        /// Linear interpolation: b is the fraction of the way from leftPoint to rightPoint at
        /// interpX. For left (-4, 10), right (6, 30) and interpX 0, b = 0.4 and Y = 30 * 0.4 + 0.6
        /// * 10 = 18. Equal X values make the division non-finite.
        /// </summary>
        private RawVector2 GetInterpolatePointInRowVector2(RawVector2 leftPoint, RawVector2 rightPoint, float interpX)
        {
            RawVector2 ret;
            ret.X = interpX;
            float b = (interpX - leftPoint.X) / (rightPoint.X - leftPoint.X);
            ret.Y = rightPoint.Y * b + (1 - b) * leftPoint.Y;

            return ret;
        }

        /// <summary>
        /// Maps a model node to pixel coordinates through LineKindParamPointConverter, using the
        /// current zoom, scroll offset and control height.
        /// </summary>
        private RawVector2 GetRawVector2ByNode(LineParamNode node, double pixPerPos, double visibleOffsetPos, double actualHeight)
        {
            return new RawVector2
            {
                X = (float)LineKindParamPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos),
                Y = (float)LineKindParamPointConverter.GetPointY(node.Value, actualHeight)
            };
        }
        /// <summary>
        /// Exceptions raised while rendering are passed to the logger instead of propagating.
        /// </summary>
        protected override void HandleRenderException(Exception e)
        {
            LogController.Instance.LogException(e);
        }
    }
}
