/*
 * Contract for moving the visible area by an offset in content units and zooming by steps of zoom
 * level.
 */
namespace SingingTool.Library.UI
{
    /// <summary>
    /// Interface for control zoom
    /// </summary>
    public interface IScrollZoomViewController
    {
        void SetVisibleAreaOffset(double horizontalOffsetInUnit, double verticalOffsetInUnit);

        /// <summary>
        /// The anchor point is in content units, and the vertical zoom takes no anchor.
        /// </summary>
        void ZoomHorizontally(int deltaZoomLevel, double anchorPointInUnit);

        void ZoomVertically(int deltaZoomLevel);
    }
}
