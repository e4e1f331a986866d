using System.Windows;
using SingingTool.Controller;
using SingingTool.Library.UI;
using SingingTool.Module.Play;

namespace SingingTool.Module.TrackWin
{
    /// <summary>
    /// The track window as the owner of its play views: they follow the track window's scale and
    /// scroll.
    /// </summary>
    public class PlayViewOwnerInTrackWin : IPlayViewOwner
    {
        /// <summary>
        /// Read from the controller on every call, so a replaced provider is followed without
        /// setting this up again.
        /// </summary>
        private static IScrollZoomInfoProvider Info => TrackWinController.Instance.TrackWinScrollZoomInfoProvider;

        public int HorizontalZoomLevelCount => Info.HorizontalZoomLevelCount;

        public int VerticalZoomLevelCount => Info.VerticalZoomLevelCount;

        public Size ContentUnitSizeInTotal => Info.ContentUnitSizeInTotal;

        public int CurrentHorizontalZoomLevel => Info.CurrentHorizontalZoomLevel;

        public int CurrentVerticalZoomLevel => Info.CurrentVerticalZoomLevel;

        public double CurrentHorizontalOffsetUnit => Info.CurrentHorizontalOffsetUnit;

        public double CurrentVerticalOffsetUnit => Info.CurrentVerticalOffsetUnit;

        public double CurrentHorizontalPixPerUnit()
        {
            return Info.CurrentHorizontalPixPerUnit();
        }

        public double CurrentVerticalPixPerUnit()
        {
            return Info.CurrentVerticalPixPerUnit();
        }
    }
}
