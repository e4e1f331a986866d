using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SingingTool.Controller;
using SingingTool.Library.UI;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// The play cursor over the horizontal scroll bar: a mark at the cursor's share of the whole
    /// content width.
    /// </summary>
    public class PlayLinePreviewView : Canvas
    {
        private readonly Rectangle _mark = new Rectangle { Width = 2, Fill = Brushes.OrangeRed };
        private IScrollZoomInfoProvider _info;

        public PlayLinePreviewView()
        {
            ClipToBounds = true;
            Children.Add(_mark);
            // The event comes before the status changes, so the new position is taken from it.
            AppController.ChangePlayPosEvent += (sender, e) => Layout((double)e.Param);
        }

        /// <summary>
        /// contentView is the board's content area; the mark is laid out again when it resizes.
        /// </summary>
        public void Init(FrameworkElement contentView, IScrollZoomInfoProvider info)
        {
            _info = info;
            contentView.SizeChanged += (sender, e) => Update();
        }

        public void Update()
        {
            Layout(AppController.Instance.AppStatus.PlayCursorPos);
        }

        private void Layout(double playPos)
        {
            double totalWidth = _info?.ContentUnitSizeInTotal.Width ?? 0;
            _mark.Visibility = totalWidth > 0 ? Visibility.Visible : Visibility.Hidden;
            if (totalWidth > 0)
            {
                _mark.Height = ActualHeight;
                SetLeft(_mark, playPos / totalWidth * ActualWidth - _mark.Width * 0.5);
            }
        }
    }
}
