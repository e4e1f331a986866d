using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// Tells the views that the active track's breath line changed.
    /// </summary>
    public static class BreathController
    {
        public static event EventHandler<ToolEventArgs> ChangeBreathEvent;

        internal static void RaiseChangeBreath(object sender)
        {
            ChangeBreathEvent?.Invoke(sender, new ToolEventArgs(null));
        }
    }
}
