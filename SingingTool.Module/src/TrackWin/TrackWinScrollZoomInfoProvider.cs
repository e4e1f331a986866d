/*
 * Reports the track area's zoom and scroll state read-only, with the same readings as
 * TrackWinScrollManager. Values come straight from TrackWinController.AppStatus, and zoom levels
 * index ToolConstValues tables. It has no callbacks, so any change has to be made through the
 * controller.
 */
using System.Windows;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library.UI;

namespace SingingTool.Module.TrackWin
{
    /// <summary>
    /// 轨道区缩放和滚动信息的提供类
    /// </summary>
    internal class TrackWinScrollZoomInfoProvider : IScrollZoomInfoProvider
    {
        public int HorizontalZoomLevelCount => ToolConstValues.PixelPerPosInTrackWin.Length;

        public int VerticalZoomLevelCount => ToolConstValues.TrackWinChannelHeight.Length;

        /// <summary>
        /// Content size in positions by track count, rebuilt on every read so added or removed
        /// tracks show at once.
        /// </summary>
        public Size ContentUnitSizeInTotal => new Size
        {
            Width = TrackWinController.Instance.MaxTrackLengthInPos,
            Height = TrackWinController.Instance.AppModel.ReadOnlyTrackList.Count
        };

        public int CurrentHorizontalZoomLevel => TrackWinController.Instance.AppStatus.TrackWinHorizontalZoomLevel;

        public int CurrentVerticalZoomLevel => TrackWinController.Instance.AppStatus.TrackWinVerticalZoomLevel;

        public double CurrentHorizontalOffsetUnit => TrackWinController.Instance.AppStatus.TrackAreaPosOffset;

        public double CurrentVerticalOffsetUnit => TrackWinController.Instance.AppStatus.TrackAreaChannelOffset;

        /// <summary>
        /// A zoom level outside PixelPerPosInTrackWin's bounds throws IndexOutOfRangeException, and
        /// the same applies to the vertical table below.
        /// </summary>
        public double CurrentHorizontalPixPerUnit()
        {
            return ToolConstValues.PixelPerPosInTrackWin[CurrentHorizontalZoomLevel];
        }

        public double CurrentVerticalPixPerUnit()
        {
            return ToolConstValues.TrackWinChannelHeight[CurrentVerticalZoomLevel];
        }
    }
}
