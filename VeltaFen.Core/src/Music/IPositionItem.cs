/*
 * Contract for items that expose an integer piano key index.
 */
namespace VeltaFen.Core.Music
{
    public interface IPositionItem
    {
        int PianoKeyIndex { get; }
    }
}
