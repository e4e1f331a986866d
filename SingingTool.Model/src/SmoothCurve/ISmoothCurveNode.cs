/*
 * A selectable curve node holding an integer position and an integer value.
 */
using SingingTool.Library;

namespace SingingTool.Model.SmoothCurve
{
    public interface ISmoothCurveNode : IReadOnlySelectable
    {
        int Pos { get; }
        int Value { get; }
    }
}
