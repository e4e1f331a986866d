using System.Windows;
using SingingTool.Controller.Interface;
using SingingTool.Module.User;

namespace SingingTool.Module
{
    /// <summary>
    /// The sign-in and sign-out windows of SingingTool.Module.User, shown modally over the main window; the sign-in
    /// window stores the account in AccountConfig itself.
    /// </summary>
    public class LoginWinMgr : ILoginWinMgr
    {
        public static LoginWinMgr Instance { get; } = new LoginWinMgr();

        private LoginWinMgr()
        {
        }

        public void ShowLoginWindow()
        {
            new LoginWindow { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        public void ShowLogoutWindow()
        {
            new LogoutWindow { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
