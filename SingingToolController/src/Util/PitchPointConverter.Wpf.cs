using System.Windows;
using SingingTool.Const;
using SingingTool.Library.UI;
using SingingTool.Model.Line;

namespace SingingTool.Controller.Util
{
    public static partial class PitchPointConverter
    {
        /// <summary>
        /// The node under a point of the visible area.
        /// </summary>
        public static LineParamNode GetNodeByPoint(Point p, IScrollZoomInfoProvider info)
        {
            return new LineParamNode(GetPos(p.X, info.CurrentHorizontalPixPerUnit(), info.CurrentHorizontalOffsetUnit),
                GetValue(p.Y, info.CurrentVerticalPixPerUnit(), info.CurrentVerticalOffsetUnit));
        }

        /// <summary>
        /// A node that sets the pitch under a point of the visible area back to the base pitch.
        /// </summary>
        public static LineParamNode GetEraseNodeByPoint(Point p, IScrollZoomInfoProvider info)
        {
            return new LineParamNode(GetPos(p.X, info.CurrentHorizontalPixPerUnit(), info.CurrentHorizontalOffsetUnit), ToolConstValues.DirectCurrentPitchValue);
        }

        /// <summary>
        /// As GetEraseNodeByPoint, for a point in the scrolled content.
        /// </summary>
        public static LineParamNode GetEraseNodeByPointInScroll(Point p, IScrollZoomInfoProvider info)
        {
            return new LineParamNode(GetPos(p.X, info.CurrentHorizontalPixPerUnit(), 0), ToolConstValues.DirectCurrentPitchValue);
        }
    }
}
