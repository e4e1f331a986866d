/*
 * Lists the choices that close the start window, from cancelling with Esc to opening a new,
 * existing, recent or sample project.
 */
using SingingTool.Model.Sample;
using SingingTool.Module.Common;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.InitWin
{
    public enum InitWinAction
    {
        CancelOrEsc,
        NewProject,
        OpenProject,
        OpenRecentProject,
        OpenSampleProject,
    }
}
