/*
 * Gives the line-kind board the anchors' box in visible-area pixels, each anchor's value turned
 * into a y through the view height.
 */
using System.Windows;
using SingingTool.Controller.Util;
using SingingTool.Library.UI;

namespace SingingTool.Controller
{
    public partial class SmoothLineKindController
    {
        public Rect GetAllNodesAreaRectExpandedForButtons(IScrollZoomInfoProvider info, double viewHeight)
        {
            return GetNodesAreaRect(info, n => LineKindParamPointConverter.GetPointY(n.Value, viewHeight));
        }
    }
}
