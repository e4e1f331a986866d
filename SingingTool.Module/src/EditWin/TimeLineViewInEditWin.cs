/*
 * Ties the shared time-line ruler to the edit window. It exposes the edit window's scroll/zoom
 * provider to the base class and invalidates the visual whenever the active track, edit-window
 * zoom or visible edit area changes. Rendering is done by the base class.
 */
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Module.Common;
using SingingTool.Library;
using SingingTool.Model;

namespace SingingTool.Module.EditWin
{
    public class TimeLineViewInEditWin : CommonTimeLineView
    {
        IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        public TimeLineViewInEditWin():base()
        {
            BaseController.ChangeActiveSingTrackEvent += BaseController_ChangeActiveSingTrackEvent;
            BaseController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += EditWinController_ChangeEditAreaEvent;
        }

        void EditWinController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        void BaseController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// The base class reads positions through this property, so the ruler follows the edit
        /// window's scroll and zoom rather than the track window's.
        /// </summary>
        protected override IScrollZoomInfoProvider ScrollZoomInfoProvider => _scrollZoomInfoProvider;
    }
}
