/*
 * Declares one method that returns a DateTime, so implementations supply the time callers read.
 */
using System;

namespace SingingTool.Model.BotDetector
{
    public interface ITimeProvider
    {
        DateTime GetDateTime();
    }

}
