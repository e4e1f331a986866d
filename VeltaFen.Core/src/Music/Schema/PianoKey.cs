/*
 * Builds a key label from the notation enum's member name, a "#" for any accidental other than
 * Natural, then the octave's integer value as digits.
 */
using System;

namespace VeltaFen.Core.Music.Schema
{
    public class PianoKey
    {
        public Key NoteKey { get; set; }
        public Octave NoteOctave { get; set; }

        public String ToKeyTextString()
        {
            String text = string.Empty;

            if (NoteKey.Accidental == Accidental.Natural)
                text = this.NoteKey.KeyNotation.ToString();
            else
                text = this.NoteKey.KeyNotation.ToString() + "#";

            return text + ((int)NoteOctave).ToString();
        }
    }
}
