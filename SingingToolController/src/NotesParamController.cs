using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// Tells the views that parameters of notes changed (their vibrato).
    /// </summary>
    public static class NotesParamController
    {
        public static event EventHandler<ToolEventArgs> ParamNoteChangedEvent;

        internal static void RaiseParamNoteChanged(object sender)
        {
            ParamNoteChangedEvent?.Invoke(sender, new ToolEventArgs(null));
        }
    }
}
