/*
 * Draws the play-cursor marker over the visible part of the timeline and lets the user move the
 * play position with it. Positions here are measured from the board's left edge, so the owner's
 * horizontal scroll offset in units is added when turning a mouse point into a position and
 * subtracted when placing the marker. Clicks on the board jump the play position to the nearest
 * quantization step, dragging the marker while not playing moves it step by step, and right clicks
 * open the tag menu. The marker is repositioned whenever the application controller reports a new
 * play position, and InitWithOwner must run first since all of this reads the owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// PlayTagViewBoard.xaml 的交互逻辑
    /// </summary>
    public partial class PlayTagViewBoard : UserControl
    {
        private IPlayViewOwner _owner;
        /// <summary>
        /// 是否在弹出菜单中显示节拍和速度信息
        /// </summary>
        private bool _isPopupShowBeatAndTempo = true;

        public PlayTagViewBoard()
        {
            InitializeComponent();

            AppController.ChangePlayPosEvent += AppController_ChangePlayPosEvent;
            this.MouseLeftButtonDown += PlayTagViewBoard_MouseLeftButtonDown;
            // The marker gets the same handler so a press on it is seen with the marker as source
            // and starts a drag instead of a jump.
            this.playTagView.MouseLeftButtonDown += PlayTagViewBoard_MouseLeftButtonDown;
            this.MouseRightButtonDown += PlayTagViewBoard_MouseRightButtonDown;
            this.playTagView.MouseMove += PlayTagView_MouseMove;
            this.playTagView.MouseLeftButtonUp += PlayTagView_MouseLeftButtonUp;
        }

        private void PlayTagView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if(IsLeftMouseDownInPlayTag)
            {
                this.playTagView.ReleaseMouseCapture();
                IsLeftMouseDownInPlayTag = false;
                e.Handled = true;
            }
        }

        private void PlayTagView_MouseMove(object sender, MouseEventArgs e)
        {
            if(IsLeftMouseDownInPlayTag)
            {
                Point pt = e.GetPosition(this);
                double unitPixel = _owner.CurrentHorizontalPixPerUnit();
                int quantUnits = AppController.Instance.QuantizeLengthInPos;
                // Adds the scroll offset, then rounds to the nearest step: offset 800 units and X
                // 70 at 0.5 pixels per unit give 940, and 940/120 rounds to 8, so 960.
                int newPosUnit = (int)Math.Round((_owner.CurrentHorizontalOffsetUnit + pt.X / unitPixel) / quantUnits) * quantUnits;
                AppController.Instance.SetPlayPos(newPosUnit);
                e.Handled = true;
            }
        }

        private void PlayTagViewBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this);
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();
            double hOffset = _owner.CurrentHorizontalOffsetUnit;

            // Truncates without snapping, unlike a left click.
            int newPosUnit = (int)(pos.X / unitPixel + hOffset);


            this.ContextMenu = TagSettingController.Instance.BuildPopupMenu(newPosUnit, _isPopupShowBeatAndTempo);
        }

        /// <summary>
        /// True while the marker holds mouse capture for a drag.
        /// </summary>
        public bool IsLeftMouseDownInPlayTag { get; private set; }

        private void PlayTagViewBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While playing, a press on the marker returns here unhandled, so it neither starts a
            // drag nor moves the play position.
            if (e.Source is PlayTagView)
            {
                //按住播放游标移动可以改变播放位置
                if (!AppController.Instance.IsPlaying())
                {
                    this.playTagView.CaptureMouse();
                    IsLeftMouseDownInPlayTag = true;
                    e.Handled = true;
                }

                return;
            }
            Point pos = e.GetPosition(this);
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();
            double hOffset = _owner.CurrentHorizontalOffsetUnit;

            int quantUnits = AppController.Instance.QuantizeLengthInPos;
            double newPosUnit = Math.Round((pos.X / unitPixel + hOffset) / quantUnits) * quantUnits;
            AppController.Instance.SetPlayPos((int)newPosUnit);

            e.Handled = true;
        }

        public void InitWithOwner(IPlayViewOwner owner, bool isPopupShowBeatAndTempo = true)
        {
            _owner = owner;
            _isPopupShowBeatAndTempo = isPopupShowBeatAndTempo;
            UpdateView();
        }
        private void AppController_ChangePlayPosEvent(object sender, ToolEventArgs e)
        {
            // The event comes before the status changes, so the new position is taken from it.
            LayoutPlayTagView((double)e.Param);
        }

        private void LayoutPlayTagView(double playCursorPos)
        {
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();
            double hOffset = _owner.CurrentHorizontalOffsetUnit;

            double leftPixVal = (playCursorPos - hOffset) * unitPixel;
            var margin = this.playTagView.Margin;
            // Centres the marker on the cursor: position 960 with offset 800 at 0.5 pixels per
            // unit is 80 pixels, and a 10 pixel wide marker gets a left margin of 75.
            margin.Left = leftPixVal - this.playTagView.ActualWidth * 0.5;
            this.playTagView.Margin = margin;
        }
        public void UpdateView()
        {
            LayoutPlayTagView(AppController.Instance.AppStatus.PlayCursorPos);
        }
    }
}
