using System.Windows.Input;

namespace SingingTool.Helper
{
    /// <summary>
    /// Modifier keys held right now, either side of the keyboard.
    /// </summary>
    public static class KeyboardHelper
    {
        public static bool IsCtrlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        public static bool IsShiftDown => Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
    }
}
