using System.Windows;
using System.Windows.Media;

namespace SingingTool.Helper
{
    public static class DrawingContextHelper
    {
        /// <summary>
        /// Draws a segment between each two consecutive points, snapped to device pixels so a thin
        /// pen stays sharp.
        /// </summary>
        public static void DrawSnappedLinesBetweenPoints(this DrawingContext dc, Pen pen, double penThickness, params Point[] points)
        {
            double half = penThickness / 2;
            GuidelineSet guidelines = new GuidelineSet();
            foreach (Point p in points)
            {
                guidelines.GuidelinesX.Add(p.X + half);
                guidelines.GuidelinesY.Add(p.Y + half);
            }
            dc.PushGuidelineSet(guidelines);
            for (int i = 1; i < points.Length; i++)
            {
                dc.DrawLine(pen, points[i - 1], points[i]);
            }
            dc.Pop();
        }
    }
}
