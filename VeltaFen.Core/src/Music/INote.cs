/*
 * Exposes a note's duration of any type and whether it is a note or a rest; out makes it
 * covariant.
 */
using System.Numerics;

namespace VeltaFen.Core.Music
{
    public interface INote<out TDuration>
    {
        TDuration NoteDuration { get; }
        NoteType NoteType { get; }
    }
}
