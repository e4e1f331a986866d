/*
 * Contract mapping an F0 value to a PianoKey and a key string back to F0.
 */
using VeltaFen.Core.Music.Schema;

namespace VeltaFen.Core.Music
{
    public interface IPianoKeyAnalyzer
    {
        PianoKey GetKeyTextByF0(float f0);
        float GetF0ByPianoKey(string pianoKey);
    }
}
