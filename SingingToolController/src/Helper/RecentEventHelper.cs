using System.Diagnostics;
using SingingTool.Const;

namespace SingingTool.Helper
{
    public static class RecentEventHelper
    {
        /// <summary>
        /// Opens the page of the current event in the user's browser.
        /// </summary>
        public static void OpenRecentEventUrl()
        {
            Process.Start(new ProcessStartInfo(ToolConstValues.RecentEventUrl) { UseShellExecute = true });
        }
    }
}
