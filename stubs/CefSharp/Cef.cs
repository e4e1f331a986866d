// Stand-in for CefSharp's Cef, CefSharpSettings, CefSettingsBase and the cookie manager (CefSharp,
// not served). No browser process is started; initialising only records that it was done.
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings)
        {
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return new CookieManager();
        }

        /// <summary>
        /// No browser keeps cookies here, so there are none to delete.
        /// </summary>
        private class CookieManager : ICookieManager
        {
            public bool DeleteCookies()
            {
                return true;
            }
        }
    }

    public interface ICookieManager
    {
        bool DeleteCookies();
    }

    public static class CefSharpSettings
    {
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    public enum LogSeverity
    {
        Default = 0,
        Disable = 99,
    }

    public abstract class CefSettingsBase
    {
        public LogSeverity LogSeverity { get; set; }

        /// <summary>
        /// Switches handed to the browser process, such as "no-proxy-server".
        /// </summary>
        public IList<string> CefCommandLineArgs { get; } = new List<string>();
    }
}
