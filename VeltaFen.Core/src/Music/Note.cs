/*
 * Abstract note, generic over the duration type, holding a Key and a duration. Whether it is a
 * rest depends only on the key's notation, and ToString picks the subclass's rest or note
 * formatter accordingly.
 */
namespace VeltaFen.Core.Music
{
    public abstract class Note<TDuration> : INote<TDuration>
    {
        protected abstract string ToRestNoteString();
        protected abstract string ToNoteString();

        /// <summary>
        /// Chains to the four-argument constructor with a natural accidental, which creates the
        /// Key.
        /// </summary>
        protected Note(Notation notation, Octave octave, TDuration duration):this(notation,octave,Accidental.Natural, duration) {
            Key.KeyNotation = notation;
            Key.Octave = octave;
            Key.Accidental = Accidental.Natural;
            NoteDuration = duration;
        }

        protected Note(Notation notation, Octave octave, Accidental accidental, TDuration duration) {
            Key = new Key();
            Key.Octave = octave;
            Key.KeyNotation = notation;
            NoteDuration = duration;
            Key.Accidental = accidental;
        }

        /// <summary>
        /// Leaves Key null, so NoteType and ToString throw until a Key is assigned. The
        /// parameterless constructor behaves the same way.
        /// </summary>
        protected Note(TDuration duration) {
            NoteDuration = duration;
        }

        /// <summary>
        /// Stores the given Key without copying, so later changes to that Key object show through
        /// this note.
        /// </summary>
        protected Note(Key key, TDuration duration) {
            Key = key;
            NoteDuration = duration;
        }
        protected Note() {
        }

        public Key Key { get; set; }
        public TDuration NoteDuration { get; set; }

        public NoteType NoteType {
            get {
                if (Key.KeyNotation == Notation.Rest) {
                    return NoteType.Rest;
                } else {
                    return NoteType.Note;
                }
            }
        }

        public override string ToString()
        {
            return NoteType == NoteType.Rest ? ToRestNoteString() : ToNoteString();
        }
    }

    
}
