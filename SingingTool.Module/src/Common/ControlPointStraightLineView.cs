/*
 * Draws Mgr.EditingLineParam as one path through its nodes. Each node is mapped into this
 * element's pixel space with the same bounds math that the control point panel uses. The element
 * handles no input and subscribes to no events; it draws whenever WPF renders it.
 */
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model.Line;
using SingingTool.Model.SingingGeneralConcept;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.Common
{
    //控制点的连线 - 直线
    internal class ControlPointStraightLineView : Border
    {
        Pen _blackPen = new Pen(Brushes.Black, 1);
        Brush _grayBrush = new SolidColorBrush(Color.FromArgb(255, 135, 135, 135));

        public IControlPointMgr Mgr { get; set; }

        public ControlPointStraightLineView()
        {

        }

        /// <summary>
        /// For example, with size 400x200, position bounds 0..1000, value bounds 0..100 and node
        /// (250, 75), the point is (100, 50).
        /// </summary>
        private Point GetPointByNode(LineParamNode paramNode)
        {
            Point point = new Point();
            double actH = this.ActualHeight;
            double actW = this.ActualWidth;
            double pixPerValue = actH / (Mgr.VisibleValueTopBound - Mgr.VisibleValueBottomBound);
            double pixPerPos = actW / (Mgr.VisiblePosRightBound - Mgr.VisiblePosLeftBound);
            point.X = pixPerPos * (paramNode.Pos - Mgr.VisiblePosLeftBound);
            point.Y = actH - pixPerValue * (paramNode.Value - Mgr.VisibleValueBottomBound);
            return point;
        }

        //通过该函数体画出来当前的折线
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Until Mgr is assigned, only the base border is drawn.
            if(Mgr == null)
            {
                return;
            }

            LineParam lineParam = Mgr.EditingLineParam;

            // The first node starts the figure, and each following node up to, but not including,
            // End adds a segment.
            StreamGeometry geom = new StreamGeometry();
            //将Param内容转换为PointCollection对象
            using (StreamGeometryContext ctx = geom.Open())
            {
                var node = lineParam.Begin;
                ctx.BeginFigure(GetPointByNode(node.Value), isFilled: true, isClosed: false);
                node = node.Next;
                while(node != lineParam.End)
                {
                    ctx.LineTo(GetPointByNode(node.Value), true, false);
                    node = node.Next;
                }
                ctx.Close();
            }
            // The figure is marked filled, so the gray brush fills the area enclosed between its
            // first and last points, and the black pen outlines the segments.
            drawingContext.DrawGeometry(_grayBrush, _blackPen, geom);
        }
    }
}
