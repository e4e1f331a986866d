/*
 * Draws a play-range flag that reports its own mouse input as named signals through ViewSignalMgr,
 * passing itself as sender and the mouse event args as data, and keeps no position of its own. The
 * play-range board uses these signal names and view modes for both its flags. A left press and
 * release bracket a drag with mouse capture, and while playback runs, left presses and moves are
 * swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Controller;
using SingingTool.Library.UI;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// PlayRangeStartFlag.xaml 的交互逻辑
    /// </summary>
    public partial class PlayRangeStartFlag : UserControl
    {
        /// <summary>
        /// Set by the board from the selection state; the XAML draws a selected flag in another
        /// colour.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register("ViewMode", typeof(FlagViewMode), typeof(PlayRangeStartFlag), new PropertyMetadata(FlagViewMode.Normal));

        /// <summary>
        /// Receivers compare the signal name against these strings, so each must stay distinct.
        /// </summary>
        public static readonly string LeftMouseDownInFlag = "lMouseDownInFlag";
        public static readonly string LeftMouseMoveInFlag = "lMouseMoveInFlag";
        public static readonly string RightMouseDownInFlag = "rMouseDownInFlag";

        public enum FlagViewMode
        {
            Normal,
            Selected,
        }

        public FlagViewMode ViewMode
        {
            get { return (FlagViewMode)GetValue(ViewModeProperty); }
            set { this.SetValue(ViewModeProperty, value); }
        }

        /// <summary>
        /// True from a left press until release; moves are forwarded only in between.
        /// </summary>
        private bool _isLeftMouseDown;
        public PlayRangeStartFlag()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += PlayRangeStartFlag_MouseLeftButtonDown;
            this.MouseMove += PlayRangeStartFlag_MouseMove;
            this.MouseLeftButtonUp += PlayRangeStartFlag_MouseLeftButtonUp;
            this.MouseRightButtonDown += PlayRangeStartFlag_MouseRightButtonDown;
        }

        /// <summary>
        /// Sent even while playing; the receiver decides whether to offer a menu.
        /// </summary>
        private void PlayRangeStartFlag_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewSignalMgr.SendSignal(this, RightMouseDownInFlag, e);
            e.Handled = true;
        }

        private void PlayRangeStartFlag_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on every left release, whether or not a drag began.
            this.ReleaseMouseCapture();
            this._isLeftMouseDown = false;
            e.Handled = true;
        }

        private void PlayRangeStartFlag_MouseMove(object sender, MouseEventArgs e)
        {
            if(AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            if (this._isLeftMouseDown)
            {
                ViewSignalMgr.SendSignal(this, LeftMouseMoveInFlag, e);
                e.Handled = true;
            }
        }

        private void PlayRangeStartFlag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }

            ViewSignalMgr.SendSignal(this, LeftMouseDownInFlag, e);
            e.Handled = true;
            
            this._isLeftMouseDown = true;
            // Capturing the mouse keeps move and release events coming to this flag when the
            // pointer leaves it during a drag.
            this.CaptureMouse();
        }

    }
}
