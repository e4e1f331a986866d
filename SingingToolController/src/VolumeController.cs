using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// Tells the views that the active track's volume line changed.
    /// </summary>
    public static class VolumeController
    {
        public static event EventHandler<ToolEventArgs> ChangeVolumeEvent;

        internal static void RaiseChangeVolume(object sender)
        {
            ChangeVolumeEvent?.Invoke(sender, new ToolEventArgs(null));
        }
    }
}
