/*
 * Identifies the three tabs of the preferences dialog: general, advanced and save.
 */
using SingingTool.Model;
using SingingTool.Module.Common;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Preferences
{
    public enum PreferenceSettingTab
    {
        General,
        Advanced,
        Save,
    }
}
