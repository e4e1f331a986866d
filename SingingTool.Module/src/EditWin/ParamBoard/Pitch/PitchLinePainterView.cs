/*
 * Draws pitch lines into a Direct2D render target for the pitch parameter board. Each render call
 * fetches the active track's base and edited pitch lines and converts each into screen points
 * stored as integers at a tenth of a pixel (BuildScaledPointList). It then splices the edited runs
 * that lie above the direct-current pitch row into the base points (MergeScaledPointList through
 * MergePartOfNodes). Finally it strokes the result, clipped to the view width
 * (DrawScaledPointList). Scaled lists are built fresh on each call; only the scroll/zoom provider
 * and the scale factor are shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SharpDX.Direct2D1;
using SingingTool.Library.UI;
using SharpDX.Mathematics.Interop;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch
{
    /// <summary>
    /// Subclasses render by calling the two protected Render methods with their own render target.
    /// </summary>
    internal abstract class PitchLinePainterView : FastRenderView
    {
        /// <summary>
        /// Source of zoom and offset for both axes; a negative offset makes BuildScaledPointList
        /// return with an empty list.
        /// </summary>
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        /// <summary>
        /// Factor between pixels and the integers kept in scaled lists: Pos holds X*10 and Value
        /// holds Y*10, truncated, so 12.34 px becomes 123. Merge and draw code divide by it to get
        /// pixels back.
        /// </summary>
        private double _drawingXYtoIntScale = 10;

        #region 图形缩放/合并/绘制
        /**
         * <summary>以scaledMergedPoint为基础，合并scaledEditedPoint</summary>
         */
        private void MergeScaledPointList(LineParam scaledMergedPoint, LineParam scaledEditedPoint)
        {
            //基准线要有足够点数来作为框架。
            if (scaledEditedPoint.Length() < 2 || scaledMergedPoint.Length() < 2)
                return;

            //以基准线作为框架来合并被修改的音高线（不然如果修改线长度小于基准线，基准线后段会被丢弃）
            if (scaledMergedPoint.Begin.Value.Pos >= scaledEditedPoint.Begin.Value.Pos)
            {
                // Prepends a point one scaled unit left of the edited start, carrying the edited
                // start's Y; e.g. with the base starting at 500 and the edited line at 480, node
                // (479, edited Y) is pushed to the front.
                int pos = scaledEditedPoint.Begin.Value.Pos - 1;
                int value = scaledEditedPoint.Begin.Value.Value;
                scaledMergedPoint.PushFront(new LineParamNode(pos, value));
            }
            if (scaledMergedPoint.Back.Pos <= scaledEditedPoint.Back.Pos)
            {
                // Mirror of the front case: appends a point one unit right of the edited end, so
                // the base frame reaches past the edited line.
                int pos = scaledEditedPoint.Back.Pos + 1;
                int value = scaledEditedPoint.Back.Value;
                scaledMergedPoint.PushBack(new LineParamNode(pos, value));
            }

            // true means the scan is currently inside a run of points at or below directCurrentScaledY in
            // screen Y. Those points are not merged.
            bool isInDirectCurrentRows = true;
            // rowStart and rowEnd bracket the current run of edited points that will be merged.
            LinkedListNode<LineParamNode> node = scaledEditedPoint.Begin;
            LinkedListNode<LineParamNode> rowStart = node;
            LinkedListNode<LineParamNode> rowEnd = node;

            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double visibleOffsetKey = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
            // Scaled screen Y of the direct-current pitch, raised by one pixel (10 units). Screen
            // Y grows downward, so a point whose Value is below this lies above that row; e.g. a
            // row at 200.0 px gives 1990, and a point at 1989 counts as edited.
            int directCurrentScaledY = (int)(PitchPointConverter.GetPointY(ToolConstValues.DirectCurrentPitchValue, pixPerKey, visibleOffsetKey) * _drawingXYtoIntScale) - (int)_drawingXYtoIntScale;

            //查找非绝对音高线的点序列
            if (node.Value.Value < directCurrentScaledY)
            {
                rowStart = node;
                isInDirectCurrentRows = false;
            }
            node = node.Next;
            for (; node != scaledEditedPoint.End; node = node.Next)
            {
                if (isInDirectCurrentRows)
                {
                    //寻找不是绝对音高的行
                    if (node.Value.Value < directCurrentScaledY)
                    {
                        isInDirectCurrentRows = false;
                        rowStart = node;
                    }
                }
                else
                {
                    //当前行是编辑音高点的行，寻找绝对音高行
                    if (node.Value.Value >= directCurrentScaledY)
                    {
                        // The run ends at the previous point. A one-point run is not merged here
                        // and isInDirectCurrentRows stays false, so the next point again sets
                        // rowEnd to its predecessor.
                        rowEnd = node.Previous;

                        if (rowEnd != rowStart)
                        {
                            MergePartOfNodes(scaledMergedPoint, rowStart, rowEnd);
                            isInDirectCurrentRows = true;  //添加完成后，从绝对音高区域开始循环。
                        }
                    }
                }
            }

            //退出循环的时候可能会isInDirectCurrentRows还不为true
            if (!isInDirectCurrentRows)
            {
                // A run still open at the end stretches to the last real point, End.Previous.
                rowEnd = scaledEditedPoint.End.Previous;
                MergePartOfNodes(scaledMergedPoint, rowStart, rowEnd);
            }
        }

        /**
         * <summary>将startNode到endNode之间的音高点插值合并入mergedIntoLine</summary>
         */
        private void MergePartOfNodes(LineParam mergedIntoLine, LinkedListNode<LineParamNode> startNode,
                                      LinkedListNode<LineParamNode> endNode)
        {
            // A single-node range has no segment to merge.
            if (endNode == startNode)
                return;

            // The edit manager is given the merged line, then the start point, the interior points
            // and the end point; its NewLineParam then replaces the merged line's nodes between
            // the start and end Pos.
            LineParamEditMgr lineParamEditMgr = new LineParamEditMgr();
            lineParamEditMgr.SetOriLineParam(mergedIntoLine);
            lineParamEditMgr.SetStartPoint(startNode.Value);

            LineParam newLine = new LineParam();
            // Collects only the interior points; the start and end nodes are handed to the manager
            // separately.
            for (var node = startNode.Next; node != endNode; node = node.Next)
                newLine.PushBack(node.Value);
            lineParamEditMgr.AddNewPoint(endNode.Value, newLine);
            mergedIntoLine.ReplaceParamNodesInPosRange(
                startNode.Value.Pos, endNode.Value.Pos, lineParamEditMgr.NewLineParam);
        }

        /// <summary>
        /// Converts inLineParam into scaled screen points and writes them to scaledPointList,
        /// clearing any previous contents. It starts just left of the view, stops once a point is
        /// past the right edge plus 3 px, and drops near-duplicate points.
        /// </summary>
        private void BuildScaledPointList(LineParam inLineParam, LineParam scaledPointList)
        {
            // Cleared first, so the output holds only this call's points, even on the early
            // return.
            scaledPointList.Clear();
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double visibleOffsetKey = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
            // The 3 px margin lets one point just past the right edge be kept, so
            // DrawScaledPointList can clip the last segment at the edge instead of ending it
            // short.
            double visibleMaxX = this.ActualWidth + 3;

            if (visibleOffsetPos < 0 || visibleOffsetKey < 0)
                return;  //_scrollZoomInfoProvider的初始值为-1。

            // 3 px is converted to position units before subtracting; at 0.5 px per unit the
            // search starts 6 units left of the offset, so the first segment enters from
            // off-screen.
            var currentNode = inLineParam.GetMostRightNodePosLessThanX(
                                  (int)(visibleOffsetPos - 3 / pixPerPos));
            Point currentPoint = GetPointByNode(
                                     currentNode.Value, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
            LineParamNode currentScaledNode = new LineParamNode(
                (int)(currentPoint.X * _drawingXYtoIntScale),
                (int)(currentPoint.Y * _drawingXYtoIntScale));
            // The starting point is always kept; the thinning filter below never sees it as a new
            // point.
            scaledPointList.PushBack(currentScaledNode);

            LineParamNode lastNode = currentNode.Value;
            // Thinning thresholds are one pixel expressed in position units and in pitch units. A
            // node is dropped only when it is within both; e.g. at 0.25 px per position, nodes
            // within 4 positions that also change pitch by no more than one pixel are skipped.
            double minPosDiff = 1 / pixPerPos;
            double minPitchDiff = 1 / (pixPerKey / ToolConstValues.PitchSizePerKey);

            // The loop begins on the starting node itself; its differences from lastNode are zero,
            // so it is skipped rather than pushed twice.
            for (var node = inLineParam.End; currentNode != node; currentNode = currentNode.Next)
            {
                // Tests the last kept point, so exactly one point at or beyond visibleMaxX is
                // added before the loop stops.
                if (currentPoint.X >= visibleMaxX)
                    break;

                //连续的直流点不需要绘制，只保留直线的头尾点。
                if (currentNode.IsAbnormalPitchValueAndCanNotBeFixed(inLineParam)
                    || (currentNode.Value.Pos - lastNode.Pos <= minPosDiff 
                        && Math.Abs(currentNode.Value.Value - lastNode.Value) <= minPitchDiff))
                    continue;

                Point nextPoint = GetPointByNode(
                                      currentNode.Value, pixPerPos, visibleOffsetPos, pixPerKey, visibleOffsetKey);
                currentScaledNode = new LineParamNode(
                    (int)(nextPoint.X * _drawingXYtoIntScale), (int)(nextPoint.Y * _drawingXYtoIntScale));
                scaledPointList.PushBack(currentScaledNode);

                currentPoint = nextPoint;
                // lastNode advances only for kept nodes, so distance is measured from the last
                // kept point and a slow drift still produces a point once it exceeds a pixel.
                lastNode = currentNode.Value;
            }
        }

        /// <summary>
        /// Linear interpolation of Y at interpX; e.g. left (0,10), right (10,30), interpX 5 gives
        /// factor 0.5 and Y 20.
        /// </summary>
        private Point GetInterpolatePoint(Point leftPoint, Point rightPoint, double interpX)
        {
            Point point = new Point();
            point.X = interpX;

            double interpFactor = (interpX - leftPoint.X) / (rightPoint.X - leftPoint.X);
            point.Y = rightPoint.Y * interpFactor + (1 - interpFactor)  * leftPoint.Y;
            return point;
        }

        /// <summary>
        /// Maps a model node to unscaled screen pixels through PitchPointConverter, using the
        /// current zoom and offsets passed in.
        /// </summary>
        private Point GetPointByNode(LineParamNode node, double pixPerPos, double visibleOffsetPos,
                                     double pixPerKey, double visibleOffsetKey)
        {
            Point point = new Point();
            point.X = PitchPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos);
            point.Y = PitchPointConverter.GetPointY(node.Value, pixPerKey, visibleOffsetKey);
            return point;
        }
        /// <summary>
        /// Float version of the interpolation, used for Direct2D vectors when clipping segments at
        /// x = 0 and at the right edge.
        /// </summary>
        private RawVector2 GetInterpolatePointInRowVector2(
            RawVector2 leftPoint, RawVector2 rightPoint, float interpX)
        {
            RawVector2 point = new RawVector2();
            point.X = interpX;

            float interpFactor = (interpX - leftPoint.X) / (rightPoint.X - leftPoint.X);
            point.Y = rightPoint.Y * interpFactor + (1 - interpFactor) * leftPoint.Y;
            return point;
        }

        private void DrawScaledPointList(
            RenderTarget renderTarget, LineParam scaledPointList, bool isForBasePitch, float alpha = 1)
        {
            if (scaledPointList.Length() < 2)
                return;

            PathGeometry pathGeometry = new PathGeometry(D2DFactory);
            GeometrySink geometrySink = pathGeometry.Open();
            LinkedListNode<LineParamNode> startNode = scaledPointList.Begin;
            LinkedListNode<LineParamNode> endNode = startNode.Next;

            RawVector2 leftPoint = new RawVector2(
                (float)(startNode.Value.Pos / _drawingXYtoIntScale),
                (float)(startNode.Value.Value / _drawingXYtoIntScale));
            RawVector2 rightPoint = new RawVector2(
                (float)(endNode.Value.Pos / _drawingXYtoIntScale),
                (float)(endNode.Value.Value / _drawingXYtoIntScale));
            // A first point left of the view is moved to x = 0 along the first segment; e.g.
            // (-5,40) to (5,60) starts at (0,50).
            if (leftPoint.X <= 0)
            {
                leftPoint = GetInterpolatePointInRowVector2(leftPoint, rightPoint, 0);
            }
            geometrySink.BeginFigure(leftPoint, FigureBegin.Hollow);
            float visibleMaxX = (float)this.ActualWidth;
            do
            {
                // Segments crossing the right edge end at the view width.
                if (rightPoint.X >= visibleMaxX)
                {
                    rightPoint = GetInterpolatePointInRowVector2(leftPoint, rightPoint, visibleMaxX);
                }
                geometrySink.AddLine(rightPoint);
                leftPoint = rightPoint;
                // The do-while adds the first segment unconditionally, which the two-point check
                // allows. It stops once endNode reaches End, whose coordinates are read but never
                // drawn.
                endNode = endNode.Next;
                rightPoint.X = (float)(endNode.Value.Pos / _drawingXYtoIntScale);
                rightPoint.Y = (float)(endNode.Value.Value / _drawingXYtoIntScale);
            } while (endNode != scaledPointList.End);

            geometrySink.EndFigure(FigureEnd.Open);
            geometrySink.Close();

            // Gray 155/155/155 brush with the caller's alpha.
            SolidColorBrush solidColorBrush = new SolidColorBrush(renderTarget, new RawColor4(
                155 / 255f,
                155 / 255f,
                155 / 255f,
                alpha));
            StrokeStyle strokeStyle = new StrokeStyle(D2DFactory, new StrokeStyleProperties()
            {
                DashStyle = DashStyle.Dash
            });
            // The base line is dashed at 1.5 px and the merged line solid at 2 px; the dashed
            // stroke style is created on both paths.
            if (isForBasePitch)
                renderTarget.DrawGeometry(pathGeometry, solidColorBrush, 1.5f, strokeStyle);
            else
                renderTarget.DrawGeometry(pathGeometry, solidColorBrush, 2);
            // Direct2D geometry, brush and style are created on every call and disposed after
            // drawing.
            geometrySink.Dispose();
            pathGeometry.Dispose();
            strokeStyle.Dispose();
            solidColorBrush.Dispose();
        }
        #endregion
        #region 渲染
        /// <summary>
        /// Draws only the merged line; where the edited line has no run above the direct-current
        /// row, the base points show unchanged.
        /// </summary>
        protected void RenderMergedPitchView(RenderTarget renderTarget, float alpha = 1)
        {
            var basePointList = PitchParamController.Instance.GetBasePitchLineInActiveSingingTrack();
            if (basePointList == null)
                return;
            var editedPointList = PitchParamController.Instance.GetEditedPitchLineInActiveSingingTrack();
            LineParam scaledOriPointList = new LineParam();
            BuildScaledPointList(basePointList, scaledOriPointList);
            LineParam scaledEditedPointList = new LineParam();
            BuildScaledPointList(editedPointList, scaledEditedPointList);
            // The merge changes scaledOriPointList in place, and that list is what gets drawn.
            MergeScaledPointList(scaledOriPointList, scaledEditedPointList);
            DrawScaledPointList(renderTarget, scaledOriPointList, false, alpha);
        }

        protected void RenderBaseAndMergedPitchView(RenderTarget renderTarget)
        {
            var basePointList = PitchParamController.Instance.GetBasePitchLineInActiveSingingTrack();
            if (basePointList == null)
                return;
            var editedPointList = PitchParamController.Instance.GetEditedPitchLineInActiveSingingTrack();
            LineParam scaledOriPointList = new LineParam();
            BuildScaledPointList(basePointList, scaledOriPointList);
            // The base must be drawn before the merge, because mergedList is the same object and
            // MergeScaledPointList modifies it.
            DrawScaledPointList(renderTarget, scaledOriPointList, true);
            LineParam mergedList = scaledOriPointList;
            LineParam scaledEditedPointList = new LineParam();
            BuildScaledPointList(editedPointList, scaledEditedPointList);
            MergeScaledPointList(mergedList, scaledEditedPointList);
            DrawScaledPointList(renderTarget, mergedList, false);
        }
        #endregion
    }
}
