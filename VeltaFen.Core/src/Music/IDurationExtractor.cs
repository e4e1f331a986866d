/*
 * Contract that derives a PhoneDuration from a QuantifiedScore.
 */
using VeltaFen.Core.Music.Schema;

namespace VeltaFen.Core.Music
{
    public interface IDurationExtractor
    {
        PhoneDuration GetDuration(QuantifiedScore score);
    }


}
