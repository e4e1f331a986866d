/*
 * Acts as both the data source and the callback target for the scroll/zoom board. Every value is
 * read live from TrackWinController.AppStatus. Each zoom level is an index into a ToolConstValues
 * table, so the level counts are the table lengths and the pixel sizes are table lookups. The
 * scroll and zoom callbacks push new values back to the controller, which then raises the events
 * the views refresh on.
 */
using System.Windows;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Module.ScrollZoomBoard;

namespace SingingTool.Module.TrackWin
{
    /// <summary>
    /// 用于发生缩放和滚动改变时回调的管理类
    /// </summary>
    public class TrackWinScrollManager : IScrollZoomBoardMgr, IScrollZoomInfoProvider
    {
        public int HorizontalZoomLevelCount => ToolConstValues.PixelPerPosInTrackWin.Length;

        public int VerticalZoomLevelCount => ToolConstValues.TrackWinChannelHeight.Length;

        /// <summary>
        /// Width is in positions and height in tracks, one unit per track; it is rebuilt on every
        /// read.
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

        public double CurrentHorizontalPixPerUnit()
        {
            // A zoom level outside the table's bounds throws IndexOutOfRangeException. For
            // example, level 2 returns PixelPerPosInTrackWin[2].
            return ToolConstValues.PixelPerPosInTrackWin[CurrentHorizontalZoomLevel];
        }

        public double CurrentVerticalPixPerUnit()
        {
            return ToolConstValues.TrackWinChannelHeight[CurrentVerticalZoomLevel];
        }

        public void OnScrollOffsetChanged(double hOffsetUnit, double vOffsetUnit)
        {
            // A DevTool assertion tied to ScrollZoomBoard runs before the offset is passed on.
            DevTool.AssertCallerAndMethods<ScrollZoomBoard.ScrollZoomBoard>();
            TrackWinController.Instance.SetVisibleAreaOffset(hOffsetUnit, vOffsetUnit);
        }

        public void OnZoomLevelChanged(int hZoomLevel, int vZoomLevel)
        {
            DevTool.AssertCallerAndMethods<ScrollZoomBoard.ScrollZoomBoard>();
            // The two levels are applied by separate controller calls, horizontal first.
            TrackWinController.Instance.SetHorizontalZoomLevel(hZoomLevel);
            TrackWinController.Instance.SetVerticalZoomLevel(vZoomLevel);
        }
    }
}
