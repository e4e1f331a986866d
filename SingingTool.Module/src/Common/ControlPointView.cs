using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SingingTool.Library.UI;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// A draggable point of a curve editor. After a left press on it, moves and the release are
    /// sent up as signals with their MouseEventArgs; a right press asks for its removal. Presses
    /// are handled here, so the panel under it does not add a point.
    /// </summary>
    public class ControlPointView : UserControl
    {
        public static readonly string LeftMouseMove = "cpLeftMouseMove";
        public static readonly string LeftMouseUp = "cpLeftMouseUp";
        public static readonly string RightMouseDown = "cpRightMouseDown";

        private object _data;
        private bool _isLeftMouseDown;

        public ControlPointView()
        {
            Content = new Border { Background = Brushes.White, CornerRadius = new System.Windows.CornerRadius(5) };
            MouseLeftButtonDown += (sender, e) =>
            {
                _isLeftMouseDown = true;
                CaptureMouse();
                e.Handled = true;
            };
            MouseMove += (sender, e) =>
            {
                if (_isLeftMouseDown)
                {
                    ViewSignalMgr.SendSignal(this, LeftMouseMove, e);
                    e.Handled = true;
                }
            };
            MouseLeftButtonUp += (sender, e) =>
            {
                if (_isLeftMouseDown)
                {
                    _isLeftMouseDown = false;
                    ReleaseMouseCapture();
                    ViewSignalMgr.SendSignal(this, LeftMouseUp, e);
                    e.Handled = true;
                }
            };
            MouseRightButtonDown += (sender, e) =>
            {
                ViewSignalMgr.SendSignal(this, RightMouseDown, e);
                e.Handled = true;
            };
        }

        public void BindData(object data)
        {
            _data = data;
        }

        public object GetBindedData()
        {
            return _data;
        }
    }
}
