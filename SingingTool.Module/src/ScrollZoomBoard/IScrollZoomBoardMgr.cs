/*
 * Adds callbacks to the scroll and zoom info provider for offset changes and zoom level changes,
 * each with horizontal and vertical values.
 */
namespace SingingTool.Module.ScrollZoomBoard
{
    public interface IScrollZoomBoardMgr : Library.UI.IScrollZoomInfoProvider
    {
        void OnScrollOffsetChanged(double hOffsetUnit, double vOffsetUnit);

        void OnZoomLevelChanged(int hZoomLevel, int vZoomLevel);
    }
}
