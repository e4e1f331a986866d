using System;

namespace SingingTool.Library
{
    /// <summary>
    /// Payload of the controllers' change events; Param carries whatever the event hands on.
    /// </summary>
    public class ToolEventArgs : EventArgs
    {
        public ToolEventArgs(object param)
        {
            Param = param;
        }

        public object Param { get; }
    }
}
