/*
 * Two playback states with explicit values: Stoped is 0 and Playing is 1.
 */
namespace SingingTool.Model
{
    public enum PlaybackStatus
    {
        Stoped = 0,
        Playing = 1,
    }
}
