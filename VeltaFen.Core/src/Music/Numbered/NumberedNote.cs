/*
 * Specializes Note with BaseNoteDuration for numbered notation, forwarding all three constructors
 * to the base class and adding a numbered view of the note's octave.
 */
using System;

namespace VeltaFen.Core.Music.Numbered
{
    public class NumberedNote : Note<BaseNoteDuration>
    {
        public NumberedNote(Notation notation, Octave octave, BaseNoteDuration duration) : base(notation, octave, duration)
        {
        }

        public NumberedNote(Notation notation, Octave octave, Accidental accidental, BaseNoteDuration duration)
            : base(notation, octave, accidental, duration)
        {
        }

        public NumberedNote(BaseNoteDuration duration) : base(duration)
        {
        }

        public NumberedOctave NumberedOctave
        {
            get
            {
                // Computed on each read from the inherited Key's Octave, so it follows any later
                // change to the key; if Key is null the access throws NullReferenceException.
                return this.Key.Octave.ConvertNumberedOctave();
            }
        }

        protected override string ToRestNoteString()
        {
            throw new NotImplementedException();
        }

        protected override string ToNoteString()
        {
            throw new NotImplementedException();
        }
    }
}
