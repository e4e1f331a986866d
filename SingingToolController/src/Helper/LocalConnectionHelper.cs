using System.Net.NetworkInformation;

namespace SingingTool.Helper
{
    public static class LocalConnectionHelper
    {
        /// <summary>
        /// Whether any network connection is up.
        /// </summary>
        public static bool IsLocalConnectionAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
