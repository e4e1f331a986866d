/*
 * Contract that derives a DurationResult from a QuantifiedScore.
 */
using VeltaFen.Core.Music.Schema;

namespace VeltaFen.Core.Music
{
    public interface IScoreAnalyzer
    {
        DurationResult GetRootWordDuration(QuantifiedScore score);
    }
}
