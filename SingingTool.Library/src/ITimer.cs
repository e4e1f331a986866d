/*
 * Timer contract with start, stop, a settable interval and an Elapsed event.
 */
using System;

namespace SingingTool.Library
{
    public interface ITimer
    {
        event EventHandler Elapsed;
        void Start();
        void Stop();

        TimeSpan Interval
        {
            get;
            set;
        }
    }
}
