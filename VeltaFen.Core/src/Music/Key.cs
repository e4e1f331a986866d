/*
 * Describes one pitch by its notation, octave and accidental, defaulting to C in Line1.
 */
namespace VeltaFen.Core.Music
{
    public class Key
    {
        public Accidental Accidental;
        public Notation KeyNotation = Music.Notation.C;
        public Octave Octave = Music.Octave.Line1;
    }
}
