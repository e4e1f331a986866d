/*
 * Exposes read-only editor view state. The edit area and the track area each have an offset, a
 * visible size and separate horizontal and vertical zoom levels. It also carries the play cursor,
 * edit mode, tool, playback state, parameter selections and play mode.
 */
namespace SingingTool.Model
{

    public interface IAppStatus
    {
        double EditAreaPosOffset { get; }
        /// <summary>
        /// The edit area measures horizontally in positions and vertically in keys, while the track
        /// area below uses positions and channels.
        /// </summary>
        double EditAreaKeyOffset { get; }
        double EditAreaWidthInPos { get; }
        double EditAreaHeightInKey { get; }
        int EditWinHorizontalZoomLevel { get; }
        int EditWinVerticalZoomLevel { get; }
        double TrackAreaPosOffset { get; }
        double TrackAreaChannelOffset { get; }
        double TrackAreaWidthInPos { get; }
        double TrackAreaHeightInChannel { get; }
        int TrackWinHorizontalZoomLevel { get; }
        int TrackWinVerticalZoomLevel { get; }
        double PlayCursorPos { get; }
        EditMode EditMode { get; }
        ToolType ToolType { get; }
        PlaybackStatus PlaybackStatus { get; }
        /// <summary>
        /// The edited and previewed parameter types are separate properties, so they can differ at
        /// the same time.
        /// </summary>
        ParamType EditParamType { get; }
        ParamType PreviewParamType { get; }
        LineParamInputMode LineParamInputMode { get; }
        PlayMode PlayMode { get; }
    }
}
