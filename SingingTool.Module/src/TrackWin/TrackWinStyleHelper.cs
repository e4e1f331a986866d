using System.Windows.Media;

namespace SingingTool.Controller.Util
{
    /// <summary>
    /// Brushes of the accompaniment rows and clips in the track window.
    /// </summary>
    public static class TrackWinStyleHelper
    {
        public static Brush InstTrkBgColor_Normal { get; } = Frozen(Color.FromRgb(0x2E, 0x3A, 0x46));

        public static Brush InstTrkBgColor_Selected { get; } = Frozen(Color.FromRgb(0x3E, 0x5A, 0x76));

        private static Brush Frozen(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
