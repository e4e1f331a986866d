namespace VeltaFen.Core.Music.Schema
{
    // the sign of the octave
    public enum OctaveSign
    {
        LLL,    // -3
        LL,     // -2
        L,      // -1
        /// <summary>
        /// M is the middle octave; the others are offsets from it as noted.
        /// </summary>
        M,      // 0
        H,      // 1
        HH,     // 2
        HHH     // 3
    }
}
