using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// Tells the views that the active track's gender line changed.
    /// </summary>
    public static class GenderController
    {
        public static event EventHandler<ToolEventArgs> ChangeGenderEvent;

        internal static void RaiseChangeGender(object sender)
        {
            ChangeGenderEvent?.Invoke(sender, new ToolEventArgs(null));
        }
    }
}
