using System.Windows;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// Interface for get basic info of ScrollChart, call before calculate visible area
    /// </summary>
    public interface IScrollZoomInfoProvider
    {
        /// <summary>
        /// Count of horizontal zoom level
        /// </summary>
        int HorizontalZoomLevelCount
        {
            get;
        }

        /// <summary>
        /// Count of vertical zoom level
        /// </summary>
        int VerticalZoomLevelCount
        {
            get;
        }

        /// <summary>
        /// Calculate pixPerUnit in current zoom
        /// </summary>
        /// <returns>Pixel per unit</returns>
        double CurrentHorizontalPixPerUnit();

        /// <summary>
        /// Calculate pixPerUnit in current zoom
        /// </summary>
        /// <returns>Pixel per unit</returns>
        double CurrentVerticalPixPerUnit();

        /// <summary>
        /// Size in unit
        /// </summary>
        Size ContentUnitSizeInTotal { get; }

        /// <summary>
        /// Current zoom level; the pix-per-unit methods give its scale.
        /// </summary>
        int CurrentHorizontalZoomLevel
        {
            get;
        }

        int CurrentVerticalZoomLevel
        {
            get;
        }

        /// <summary>
        /// Offsets are in content units, not pixels; at 4 pixels per unit, an offset of 10 units is
        /// 40 pixels.
        /// </summary>
        double CurrentHorizontalOffsetUnit
        {
            get;
        }

        double CurrentVerticalOffsetUnit
        {
            get;
        }
    }
}
