/*
 * Ties the shared tag time-line background to the edit window. It supplies the edit window's
 * scroll/zoom provider through the overridden property and repaints when the active track,
 * edit-window zoom or edit area changes. The drawing itself is done by the base class.
 */
using SingingTool.Library.UI;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Controller;
using SingingTool.Module.Common;

namespace SingingTool.Module.EditWin
{
    public class TagTimeLineBgViewInEditWin : CommonTagTimeLineBgView
    {
        IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        public TagTimeLineBgViewInEditWin()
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
        /// Field initializers run before the base constructor, so this provider is already set if
        /// the base class reads the property while it is being constructed.
        /// </summary>
        protected override IScrollZoomInfoProvider ScrollZoomInfoProvider => _scrollZoomInfoProvider;
    }
}
