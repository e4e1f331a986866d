/*
 * Declares MidiConstants, an internal class that has no members.
 */
namespace VeltaFen.Core.Music.Midi
{
    class MidiConstants
    {
    }
}
