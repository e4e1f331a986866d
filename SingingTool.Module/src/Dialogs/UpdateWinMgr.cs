/*
 * Callers use the single static instance, since the constructor is private. The update window runs
 * modally, so a forced update's shutdown waits until the user has closed it.
 */
using System.Windows;
using SingingTool.Controller.Interface;
using SingingTool.Module.Dialogs;

namespace SingingTool.Module
{
    /// <summary>
    /// Shows UpdateWindow over the main window; after a forced update's window the program ends.
    /// </summary>
    public class UpdateWinMgr : IUpdateWinMgr
    {
        public static UpdateWinMgr Instance { get; } = new UpdateWinMgr();

        private UpdateWinMgr()
        {
        }

        public void ShowUpdateWindow(bool isForce, string updateUrl)
        {
            var window = new UpdateWindow(isForce, updateUrl)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // This blocks until the window is closed, however that happens, so the shutdown below
            // runs only afterwards.
            window.ShowDialog();
            if (isForce)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
