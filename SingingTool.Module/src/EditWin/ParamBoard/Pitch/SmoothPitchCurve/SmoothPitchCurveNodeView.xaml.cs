/*
 * Draws a small marker for one curve node and turns raw mouse input on its border into named
 * signals sent through ViewSignalMgr to a receiver. It holds mouse capture from left press to left
 * release so that move signals keep coming while the user drags. The bound node is stored here so
 * the receiver can read it back from the sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model.SmoothCurve;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.SmoothPitchCurve
{
    /// <summary>
    /// SmoothPitchCurveNodeView.xaml 的交互逻辑
    /// </summary>
    public partial class SmoothPitchCurveNodeView : UserControl
    {
        /// <summary>
        /// Signal names sent with ViewSignalMgr; a receiver compares against these fields, so the
        /// string values only need to stay distinct.
        /// </summary>
        public static readonly string LeftMouseDown = "lMouseDown";
        public static readonly string LeftMouseMove = "MouseMove";
        public static readonly string LeftMouseUp = "lMouseUp";
        public static readonly string RightMouseUp = "rMouseUp";

        private ISmoothCurveNode _node;
        /// <summary>
        /// Set on left press and cleared on release; move and release signals are sent only while
        /// it is set, so a release without a prior press on this marker is ignored.
        /// </summary>
        private bool _isLeftMouseDown;

        public SmoothPitchCurveNodeView()
        {
            InitializeComponent();
            border.MouseLeftButtonUp += _MouseLeftButtonUp;
            border.MouseMove += _MouseMove;
            border.MouseLeftButtonDown += _MouseLeftButtonDown;
            border.PreviewMouseRightButtonUp += Border_PreviewMouseRightButtonUp;
        }

        //鼠标右键单击
        private void Border_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewSignalMgr.SendSignal(this, RightMouseUp, null);
            // Marked handled so the right click stops at this marker.
            e.Handled = true;
        }

        //松开鼠标
        private void _MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                ViewSignalMgr.SendSignal(this, LeftMouseUp, e);
                e.Handled = true;
                border.ReleaseMouseCapture();
            }
        }

        //拖动鼠标
        private void _MouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                ViewSignalMgr.SendSignal(this, LeftMouseMove, e);
                e.Handled = true;
            }
        }

        //按住鼠标
        private void _MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewSignalMgr.SendSignal(this, LeftMouseDown, e);
            e.Handled = true;
            // Capturing the mouse keeps move and release events coming to this border even when
            // the pointer leaves the small marker during a fast drag.
            border.CaptureMouse();
            _isLeftMouseDown = true;
        }

        public void BindData(object data)
        {
            _node = data as ISmoothCurveNode;
        }

        public void UnbindData()
        {
            _node = null;
        }

        public object GetBindedData()
        {
            return _node;
        }
    }
}
