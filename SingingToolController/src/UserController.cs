using System;
using SingingTool.Controller.Interface;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// The user's sign-in, kept in AccountConfig; audio export needs it.
    /// </summary>
    public class UserController
    {
        public static UserController Instance { get; } = new UserController();

        public static ILoginWinMgr LoginWinMgr { private get; set; }

        public static ISettingCleanerForUserLogout SettingCleanerForUserLogout { private get; set; }

        private UserController()
        {
        }

        /// <summary>
        /// Signed in while a token is stored and has not expired.
        /// </summary>
        public bool IsLogin
        {
            get
            {
                AccountConfig account = AccountConfig.Default;
                return !string.IsNullOrEmpty(account.Token) && account.TokenExpireTime > DateTime.Now;
            }
        }

        public void DoLogin()
        {
            LoginWinMgr.ShowLoginWindow();
        }

        /// <summary>
        /// Signs out at the portal, then forgets the account here.
        /// </summary>
        public void DoLogout()
        {
            LoginWinMgr.ShowLogoutWindow();
            AccountConfig account = AccountConfig.Default;
            account.Token = string.Empty;
            account.TokenExpireTime = DateTime.MinValue;
            account.AccountUUId = string.Empty;
            account.PhoneNumber = string.Empty;
            account.Save();
            SettingCleanerForUserLogout?.CleanSettings();
        }
    }
}
