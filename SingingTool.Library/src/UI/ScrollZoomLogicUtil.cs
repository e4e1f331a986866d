namespace SingingTool.Library.UI
{
    /// <summary>
    /// Scroll rules shared by the edit and track windows.
    /// </summary>
    public static class ScrollZoomLogicUtil
    {
        /// <summary>
        /// Playback follow: when the play cursor leaves the visible width, the view flips a page so
        /// that the cursor sits at its left edge; the vertical offset stays.
        /// </summary>
        public static void ScrollWhenPlayPosChanged(IScrollZoomViewController controller, IScrollZoomInfoProvider info, double newPos, double oldPos, double visibleWidthPix)
        {
            double offset = info.CurrentHorizontalOffsetUnit;
            double visibleWidth = visibleWidthPix / info.CurrentHorizontalPixPerUnit();
            if (newPos < offset || newPos >= offset + visibleWidth)
            {
                controller.SetVisibleAreaOffset(newPos, info.CurrentVerticalOffsetUnit);
            }
        }
    }
}
