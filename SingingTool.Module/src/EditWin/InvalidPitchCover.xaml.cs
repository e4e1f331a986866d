/*
 * Shades the parts of the piano-roll edit area that lie above the active track's AI singer's
 * highest key and below its lowest key. UpdateView resizes a top cover and a bottom cover and
 * shows or collapses each one. It runs again when the zoom, the edit area, the track's singer or
 * the app refresh event changes. Sizes are counts of keys and positions from the edit-window
 * status, multiplied by the shared scroll/zoom provider's pixels per unit.
 */
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Singer;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin
{
    /// <summary>
    /// InvalidPitchCover.xaml 的交互逻辑
    /// </summary>
    public partial class InvalidPitchCover : UserControl
    {
        /// <summary>
        /// Shared provider, so the covers use the same pixel scale as the rest of the edit window.
        /// </summary>
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public InvalidPitchCover()
        {
            InitializeComponent();

            // 当钢琴卷的缩放发生变化时，这里要调整一下
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            // Each of these events can change the visible key range, the pixel scale or the
            // singer's range, so each one triggers a full recalculation.
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            TrackWinController.ChangeSingingTrackAISingerEvent += TrackWinController_ChangeSingingTrackAISingerEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;

            //剪裁遮盖在多音区的部分
            this.ClipToBounds = true;
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void TrackWinController_ChangeSingingTrackAISingerEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }


        private void UpdateView()
        {
            // Without an active singing track there is no singer range to compare with, so the
            // covers keep whatever state they last had.
            if (AppController.Instance.GetActiveSingingTrack() == null)
            {
                return;
            }
            var track = AppController.Instance.GetActiveSingingTrack() as SingingTrack;
            // The singer's HighPitchKeyIndex and LowPitchKeyIndex bound the range that stays
            // uncovered.
            var singer = AISingerController.Instance.AllSingers[track.AISingerId];
            
            var status = EditWinController.Instance.AppStatus;

            /*
             * 取得最高能唱的音调索引和最低能唱的索引
             */
            var upKeyIndex = Const.ToolConstValues.VisibleTopPianoKeyIndex + 1 - status.EditAreaKeyOffset;//单区上界
            // upKeyIndex is one above the top visible key after scrolling, and downKeyIndex lies
            // the area's height in keys below it. For example, a top index of 87, offset 20 and
            // height 30 give up = 68 and down = 38.
            var downKeyIndex = upKeyIndex - status.EditAreaHeightInKey;//单区下界

            if (singer.HighPitchKeyIndex < upKeyIndex)
            {
                _topCover.Visibility = Visibility.Visible;
                // Covers the keys strictly between the singer's highest key and upKeyIndex,
                // clamped at zero. For example, up = 68 and high = 60 give 7 keys (61 to 67).
                _topCover.Height = Math.Max(0, upKeyIndex - singer.HighPitchKeyIndex - 1) * _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                // Both covers span the full edit area width: positions multiplied by pixels per
                // position.
                _topCover.Width = status.EditAreaWidthInPos * _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            }
            else
            {
                _topCover.Visibility = Visibility.Collapsed;
            }
            if (singer.LowPitchKeyIndex > downKeyIndex)
            {
                _bottomCover.Visibility = Visibility.Visible;
                // Covers low - down keys. For example, down = 38 and low = 45 give 7 keys.
                _bottomCover.Height = (singer.LowPitchKeyIndex - downKeyIndex) * _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                _bottomCover.Width = status.EditAreaWidthInPos * _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                
                // 用这个的原因是可视区的下界可能会比音频区的下界小，所以
                // UI 会被向下移动，但是颜色区域要覆盖可视区之外的内容，所以
                // 需要做向下移动和扩大遮罩区域。
                var offKeyCount = upKeyIndex - downKeyIndex ;
                // upKeyIndex - downKeyIndex is just the edit area height in keys, so offY is that
                // height in pixels. Setting the top to offY minus the cover height puts the
                // cover's bottom edge at the bottom of the edit area.
                var offY = offKeyCount * _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
                //常见的情况是这个为负数，有些情况下可能为0
                Canvas.SetTop(_bottomCover,offY - _bottomCover.Height);
            }
            else
            {
                _bottomCover.Visibility = Visibility.Collapsed;
            }
        }
    }
}
