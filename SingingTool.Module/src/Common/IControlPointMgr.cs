/*
 * Exposes the line parameter being edited and the position and value bounds of the visible area.
 */
using SingingTool.Model.Line;

namespace SingingTool.Module.Common
{
    public interface IControlPointMgr
    {
        LineParam EditingLineParam { get; }

        int VisiblePosLeftBound { get; }
        int VisiblePosRightBound { get; }
        int VisibleValueTopBound { get; }
        int VisibleValueBottomBound { get; }
    }
}
