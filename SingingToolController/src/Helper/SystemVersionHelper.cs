using System;

namespace SingingTool.Helper
{
    public static class SystemVersionHelper
    {
        /// <summary>
        /// Windows 8 (6.2) or later, where Media Foundation encodes MP3.
        /// </summary>
        public static bool IsSystemHigherThanWin7()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(6, 2);
        }
    }
}
