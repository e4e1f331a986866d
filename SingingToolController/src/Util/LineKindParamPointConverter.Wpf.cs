/*
 * Turns a point in the line-kind parameter view into a node: x becomes a pos under the window's
 * current zoom and scroll, and y becomes a value from the view's height, or the zero value when
 * erasing.
 */
using System.Windows;
using SingingTool.Const;
using SingingTool.Library.UI;
using SingingTool.Model.Line;

namespace SingingTool.Controller.Util
{
    public static partial class LineKindParamPointConverter
    {
        public static LineParamNode GetNodeByPoint(Point p, double viewHeight, IScrollZoomInfoProvider info)
        {
            // The value has no vertical offset or zoom; only the point's height within viewHeight
            // sets it.
            return new LineParamNode(PitchPointConverter.GetPos(p.X, info.CurrentHorizontalPixPerUnit(), info.CurrentHorizontalOffsetUnit), GetValue(p.Y, viewHeight));
        }

        /// <summary>
        /// A node that sets the line under a point back to its zero value.
        /// </summary>
        public static LineParamNode GetEraseNodeByPoint(Point p, IScrollZoomInfoProvider info)
        {
            return new LineParamNode(PitchPointConverter.GetPos(p.X, info.CurrentHorizontalPixPerUnit(), info.CurrentHorizontalOffsetUnit), ToolConstValues.LineKindParamZeroValue);
        }
    }
}
