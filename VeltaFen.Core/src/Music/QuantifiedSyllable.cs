using System.Collections.Generic;
using System.Linq;

namespace VeltaFen.Core.Music
{
    /// <summary>
    /// A note with the held notes (no lyric) that follow it, or a rest on its own.
    /// </summary>
    public class QuantifiedSyllable
    {
        public List<QuantifiedNote> Notes { get; } = new List<QuantifiedNote>();

        public bool IsRest => Notes.First().NoteType == NoteType.Rest;

        public bool ContainsPunctuation => Notes.Any(n => n.ContainsPunctuation);

        /// <summary>
        /// The sum of the notes' durations, in score units.
        /// </summary>
        public float Duration => Notes.Sum(n => n.NoteDuration);

        public int IndexInOriginNoteList => Notes.First().IndexInOriginNoteList;
    }
}
