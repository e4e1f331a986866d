using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Helper;
using SingingTool.Library.UI;

namespace SingingTool.Module.ScrollZoomBoard
{
    /// <summary>
    /// A grid that turns the mouse wheel over its children into scrolling and zooming of the
    /// window: wheel scrolls vertically, Shift+wheel horizontally, Ctrl+wheel zooms the width and
    /// Ctrl+Shift+wheel the height, each only on an axis enabled in Init. The wheel never reaches
    /// the children, so their own scroll viewers never scroll by themselves.
    /// </summary>
    public class ActingScrollZoomGrid : Grid
    {
        private const double KeysPerWheelStep = 3;
        private const double PixelsPerWheelStep = 100;
        private IScrollZoomInfoProvider _info;
        private IScrollZoomViewController _controller;
        private bool _isHorizontalEnabled;
        private bool _isVerticalEnabled;

        public ActingScrollZoomGrid()
        {
            PreviewMouseWheel += ActingScrollZoomGrid_PreviewMouseWheel;
        }

        public void Init(IScrollZoomInfoProvider info, IScrollZoomViewController controller, bool isHorizontalEnabled, bool isVerticalEnabled)
        {
            _info = info;
            _controller = controller;
            _isHorizontalEnabled = isHorizontalEnabled;
            _isVerticalEnabled = isVerticalEnabled;
        }

        private void ActingScrollZoomGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            if (_info == null)
            {
                return;
            }
            double steps = e.Delta / 120.0;
            int zoomDelta = e.Delta > 0 ? 1 : -1;
            if (KeyboardHelper.IsCtrlDown)
            {
                if (KeyboardHelper.IsShiftDown && _isVerticalEnabled)
                {
                    _controller.ZoomVertically(zoomDelta);
                }
                else if (!KeyboardHelper.IsShiftDown && _isHorizontalEnabled)
                {
                    double anchorPos = _info.CurrentHorizontalOffsetUnit + e.GetPosition(this).X / _info.CurrentHorizontalPixPerUnit();
                    _controller.ZoomHorizontally(zoomDelta, anchorPos);
                }
            }
            else if (KeyboardHelper.IsShiftDown)
            {
                if (_isHorizontalEnabled)
                {
                    double offset = _info.CurrentHorizontalOffsetUnit - steps * PixelsPerWheelStep / _info.CurrentHorizontalPixPerUnit();
                    _controller.SetVisibleAreaOffset(offset, _info.CurrentVerticalOffsetUnit);
                }
            }
            else if (_isVerticalEnabled)
            {
                _controller.SetVisibleAreaOffset(_info.CurrentHorizontalOffsetUnit, _info.CurrentVerticalOffsetUnit - steps * KeysPerWheelStep);
            }
        }
    }
}
