using System.Windows;
using SingingTool.Const;
using SingingTool.Controller.Interface;

namespace SingingTool.Module
{
    /// <summary>
    /// Shows the controllers' warnings in a message box.
    /// </summary>
    public class WarningMessageMgr : IWarningMessageMgr
    {
        public static WarningMessageMgr Instance { get; } = new WarningMessageMgr();

        private WarningMessageMgr()
        {
        }

        public void ShowWarning(string message)
        {
            // Blocks until the user presses OK; the caption is the app name.
            MessageBox.Show(message, ToolConstValues.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
