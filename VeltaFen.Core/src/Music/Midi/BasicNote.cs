/*
 * Specializes Note with BaseNoteDuration for the Midi namespace; each constructor passes its
 * arguments unchanged to the matching base constructor.
 */
using System;

namespace VeltaFen.Core.Music.Midi
{
    public class BasicNote : Note<BaseNoteDuration>
    {
        public BasicNote(Notation notation, Octave octave, BaseNoteDuration duration) : base(notation, octave, duration)
        {
        }

        public BasicNote(Notation notation, Octave octave, Accidental accidental, BaseNoteDuration duration)
            : base(notation, octave, accidental, duration)
        {
        }

        /// <summary>
        /// Takes only a duration, so notation, octave and accidental are whatever the base
        /// duration-only constructor sets.
        /// </summary>
        public BasicNote(BaseNoteDuration duration) : base(duration)
        {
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
