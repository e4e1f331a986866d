/*
 * Contract that produces an F0Sequence from a QuantifiedScore and a Gender.
 */
using VeltaFen.Core.Music.Schema;

namespace VeltaFen.Core.Music
{
    public interface IF0Extractor
    {
        F0Sequence GetF0(QuantifiedScore score, Gender gender);
    }


}
