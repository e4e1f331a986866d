using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.ScrollZoomBoard
{
    /// <summary>
    /// The small square + or - button beside a zoom slider.
    /// </summary>
    public class ZoomButton : Button
    {
        public ZoomButton()
        {
            Width = 16;
            Height = 16;
            Padding = new Thickness(0);
            FontSize = 10;
            Focusable = false;
        }
    }
}
