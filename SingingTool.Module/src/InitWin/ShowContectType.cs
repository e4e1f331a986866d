/*
 * Chooses whether the start window lists recent files or sample projects.
 */
using System.Windows.Controls;

namespace SingingTool.Module.InitWin
{
    internal enum ShowContectType
    {
        RecentFiles,
        Samples
    };
}
