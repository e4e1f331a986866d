/*
 * Shows a pinned copy of the tag in effect at the left edge of the visible edit area, fed by an
 * IFloatingTagInfoProvider and an IScrollZoomInfoProvider that must both be set. Scroll and zoom
 * changes recompute its text, visibility and opacity, and playback changes toggle hit testing.
 * Clicking it scrolls the view so the real tag's position becomes the left edge.
 */
using System;
using System.Windows.Controls;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// FloatingTagView.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingTagView : UserControl, IViewSignalReceiver
    {
        public FloatingTagView()
        {
            InitializeComponent();
            
            EditWinController.ChangeEditAreaEvent += EditWinController_ChangeEditAreaEvent;
            EditWinController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
        }

        /// <summary>
        /// Clicks are ignored while playback is running.
        /// </summary>
        private void PlayController_ChangePlaybackStatusEvent(object sender, ToolEventArgs e)
        {
            if (SingingTool.Controller.AppController.Instance.AppStatus.PlaybackStatus != SingingTool.Model.PlaybackStatus.Playing)
            {
                IsHitTestVisible = true;
            }
            else
            {
                IsHitTestVisible = false;
            }
        }

        private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            Update();
        }

        private void EditWinController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            Update();
        }

        #region properties
        public IFloatingTagInfoProvider FloatingTagInfoProvider { get; set; }

        public IScrollZoomInfoProvider ScrollZoomInfoProvider { get; set; }
        #endregion

        #region public APIs

        public void Update()
        {
            // Nothing happens until both providers are assigned.
            if(FloatingTagInfoProvider != null && ScrollZoomInfoProvider != null)
            {
                double hOffsetUnit = ScrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
                string tagText;
                int tagPos;
                FloatingTagInfoProvider.GetNearestLeftTagPosAndText(hOffsetUnit, out tagPos, out tagText);
                tagView.SetTagText(tagText);
                double hPixPerUnit = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                // Pixel distance from the in-effect tag's position to the left edge of the view.
                double distFromTagPosToWinX = (hOffsetUnit - tagPos) * hPixPerUnit;
                double halfWidth = tagView.ActualWidth / 2;
                // While the real tag is less than half a tag width off screen it is still visible,
                // so the copy is hidden; beyond that it fades in over the next half width: with a
                // 40 pixel wide tag, a distance of 30 gives opacity (30 - 20) / 20 = 0.5, and 40
                // or more gives 1.
                if (distFromTagPosToWinX < halfWidth)
                {
                    Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Visibility = System.Windows.Visibility.Visible;
                    this.Opacity = Math.Min(1, (distFromTagPosToWinX - halfWidth) / halfWidth);
                }
                // The copy is also hidden when the next tag is within one tag width of the left
                // edge, so the two don't overlap; -1 means no tag follows.
                int nextTagPos = FloatingTagInfoProvider.GetNearestRightTagPos(hOffsetUnit);
                if(nextTagPos >= 0)
                {
                    if((nextTagPos - hOffsetUnit) * hPixPerUnit < tagView.ActualWidth)
                    {
                        this.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
        }
        #endregion

        #region IViewSignalReceiver
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            // Only left presses act; the horizontal offset moves to the tag position while the
            // current vertical key offset is kept.
            if (signalName.Equals(TagView.LeftMouseDownInTag))
            {
                double hOffsetUnit = ScrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
                string tagText;
                int tagPos;
                FloatingTagInfoProvider.GetNearestLeftTagPosAndText(hOffsetUnit, out tagPos, out tagText);
                EditWinController.Instance.SetVisibleAreaOffset(tagPos, SingingTool.Controller.AppController.Instance.AppStatus.EditAreaKeyOffset);
            }
            return true;
        }
        #endregion
    }
}
