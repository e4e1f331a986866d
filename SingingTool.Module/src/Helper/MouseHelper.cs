using System.Windows.Input;

namespace SingingTool.Helper
{
    public static class MouseHelper
    {
        /// <summary>
        /// Reads the live button state, not the state at the time of an event.
        /// </summary>
        public static bool IsMouseLeftBtnPressed => Mouse.LeftButton == MouseButtonState.Pressed;
    }
}
