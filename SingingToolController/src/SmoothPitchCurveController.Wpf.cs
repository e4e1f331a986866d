/*
 * Gives the pitch board the anchors' box in visible-area pixels, each value turned into a y with
 * the current vertical zoom and scroll.
 */
using System.Windows;
using SingingTool.Controller.Util;
using SingingTool.Library.UI;

namespace SingingTool.Controller
{
    public partial class SmoothPitchCurveController
    {
        public Rect GetAllNodesAreaRectExpandedForButtons(IScrollZoomInfoProvider info)
        {
            return GetNodesAreaRect(info, n => PitchPointConverter.GetPointY(n.Value, info.CurrentVerticalPixPerUnit(), info.CurrentVerticalOffsetUnit));
        }
    }
}
