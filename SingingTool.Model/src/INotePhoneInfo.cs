/*
 * Read-only phone timing for a note: the head phone's duration in seconds and a mid-to-tail ratio.
 */
using SingingTool.Library;


namespace SingingTool.Model
{
    public interface INotePhoneInfo
    {
        float HeadPhoneTimeInSec { get; }
        float MidPartOverTailPartRatio { get; }
    }

}
