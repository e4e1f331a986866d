using System.Windows;

namespace SingingTool.Library
{
    /// <summary>
    /// Messages for input the dialogs refuse.
    /// </summary>
    public static class AlertMgr
    {
        public static void AlertOutOfRangeError(string min, string max)
        {
            MessageBox.Show($"请输入 {min} 到 {max} 之间的数值。", "输入超出范围", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
