/*
 * Contract for scrolling horizontally by an integer delta from a touch pad.
 */
namespace SingingTool.Library.UI
{
    public interface ITouchPadInputHandler
    {
        void HorizontalScrollByTouchPad(int delta);
    }
}
