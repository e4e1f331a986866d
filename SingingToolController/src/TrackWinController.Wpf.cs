using SingingTool.Library.UI;

namespace SingingTool.Controller
{
    public partial class TrackWinController
    {
        /// <summary>
        /// The track window's scroll and zoom figures; App sets it at start-up and the track views
        /// read it.
        /// </summary>
        public IScrollZoomInfoProvider TrackWinScrollZoomInfoProvider { get; set; }
    }
}
