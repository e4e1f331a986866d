using CefSharp;
using SingingTool.Controller.Interface;

namespace SingingTool.Module
{
    /// <summary>
    /// On logout, forgets the sign-in portal's cookies that the embedded browser of the login
    /// window keeps.
    /// </summary>
    public class SettingCleanerForUserLogout : ISettingCleanerForUserLogout
    {
        public static SettingCleanerForUserLogout Instance { get; } = new SettingCleanerForUserLogout();

        private SettingCleanerForUserLogout()
        {
        }

        public void CleanSettings()
        {
            Cef.GetGlobalCookieManager().DeleteCookies();
        }
    }
}
