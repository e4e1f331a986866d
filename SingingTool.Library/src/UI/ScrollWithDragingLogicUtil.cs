using System.Windows;
using System.Windows.Input;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// Scrolls the content while a drag that began inside an area goes past its edges; the step
    /// grows with the distance beyond the edge.
    /// </summary>
    public class ScrollWithDragingLogicUtil
    {
        private readonly IScrollZoomViewController _controller;
        private readonly IScrollZoomInfoProvider _info;
        private readonly FrameworkElement _horizontalArea;
        private readonly FrameworkElement _verticalArea;
        private bool _isStartInHorizontalArea;
        private bool _isStartInVerticalArea;

        /// <summary>
        /// verticalArea may be null where the content scrolls only horizontally.
        /// </summary>
        public ScrollWithDragingLogicUtil(IScrollZoomViewController controller, IScrollZoomInfoProvider info, FrameworkElement horizontalArea, FrameworkElement verticalArea)
        {
            _controller = controller;
            _info = info;
            _horizontalArea = horizontalArea;
            _verticalArea = verticalArea;
        }

        /// <summary>
        /// A press counts as inside an area when it lies within the area's span on that axis.
        /// </summary>
        public void SetStartToDragPoint(MouseButtonEventArgs e)
        {
            double x = e.GetPosition(_horizontalArea).X;
            _isStartInHorizontalArea = x >= 0 && x <= _horizontalArea.ActualWidth;
            if (_verticalArea != null)
            {
                double y = e.GetPosition(_verticalArea).Y;
                _isStartInVerticalArea = y >= 0 && y <= _verticalArea.ActualHeight;
            }
        }

        public void DragHorizontally(MouseEventArgs e)
        {
            if (!_isStartInHorizontalArea)
            {
                return;
            }
            double overshoot = Overshoot(e.GetPosition(_horizontalArea).X, _horizontalArea.ActualWidth);
            if (overshoot != 0)
            {
                _controller.SetVisibleAreaOffset(_info.CurrentHorizontalOffsetUnit + overshoot / _info.CurrentHorizontalPixPerUnit(), _info.CurrentVerticalOffsetUnit);
            }
        }

        public void DragVertically(MouseEventArgs e)
        {
            if (_verticalArea == null || !_isStartInVerticalArea)
            {
                return;
            }
            double overshoot = Overshoot(e.GetPosition(_verticalArea).Y, _verticalArea.ActualHeight);
            if (overshoot != 0)
            {
                _controller.SetVisibleAreaOffset(_info.CurrentHorizontalOffsetUnit, _info.CurrentVerticalOffsetUnit + overshoot / _info.CurrentVerticalPixPerUnit());
            }
        }

        private static double Overshoot(double value, double length)
        {
            if (value < 0)
            {
                return value;
            }
            return value > length ? value - length : 0;
        }
    }
}
