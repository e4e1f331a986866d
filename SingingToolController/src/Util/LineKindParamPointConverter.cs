using System;
using SingingTool.Const;

namespace SingingTool.Controller.Util
{
    /// <summary>
    /// Line-kind nodes to pixels and back: values over [-1000, 1000] fill the view's height, 0 at
    /// mid-height.
    /// </summary>
    public static partial class LineKindParamPointConverter
    {
        public static double GetPointX(int pos, double pixPerPos, double offsetPos)
        {
            return PitchPointConverter.GetPointX(pos, pixPerPos, offsetPos);
        }

        public static double GetPointY(int value, double viewHeight)
        {
            return (ToolConstValues.LineKindPositiveSize - value) * viewHeight / ToolConstValues.LineKindInRange;
        }

        /// <summary>
        /// The value at a height of the view, kept in [-1000, 1000].
        /// </summary>
        public static int GetValue(double y, double viewHeight)
        {
            int value = (int)(ToolConstValues.LineKindPositiveSize - y * ToolConstValues.LineKindInRange / viewHeight);
            return Math.Clamp(value, -ToolConstValues.LineKindPositiveSize, (int)ToolConstValues.LineKindPositiveSize);
        }
    }
}
