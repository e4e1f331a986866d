/*
 * Predicts where a singer should breathe in a quantified score. PredictBreath walks the syllables
 * once and keeps a running count of sung seconds since the last breath or rest. At each boundary
 * between two sung syllables where the note is long enough to split, it breathes on punctuation.
 * Otherwise it scores the boundary from three log-probability curves: syllable length, length
 * relative to its neighbours, and time since the last breath. A breath is added when the weighted
 * sum clears a fixed bar, and CalculateProbability reads each curve by linear interpolation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeltaFen.Core.Music
{
    public static class QuantifiedScoreExtensions
    {
        /// <summary>
        /// A weighted score above this bar adds a breath. The three weights sum to 1, so a score
        /// stays between about -4.6 and 0, the range of the table values.
        /// </summary>
        static float ProbabilityBar = -0.8f;
        static float AbsoluteWeight = 0.2f;
        static float RelativeWeight = 0.5f;
        static float DistanceWeight = 0.3f;
        /// <summary>
        /// Keys are breakpoints in seconds, listed in ascending order. Values are log-probabilities
        /// that rise to 0 for long syllables.
        /// </summary>
        private static Dictionary<float, float> AbsoluteLengthProbabilityMapping = new Dictionary<float, float>()
{
{0.3f, -4.605f },
{0.525f, -1.609f },
{0.825f,-0.511f },
{1.05f,-0.223f },
{1.425f,-0.105f },
{2.325f,0f }
};
        /// <summary>
        /// Keys are ratios of a syllable's duration to the duration of a neighbour. The larger of
        /// the two ratios is used.
        /// </summary>
        private static Dictionary<float, float> RelativeLengthProbabilityMapping = new Dictionary<float, float>()
{
{1, -4.605f },
{2, -1.609f },
{3, -0.693f },
{4, -0.357f },
{5, -0.223f},
{9, 0f },
};
        /// <summary>
        /// Keys are seconds sung since the last breath or rest.
        /// </summary>
        private static Dictionary<float, float> DistanceProbabilityMapping = new Dictionary<float, float>()
{
{0.45f , -4.605f },
{1.8f , -2.303f },
{3.15f , -0.916f },
{3.45f , -0.693f },
{4.35f , -0.357f },
{4.95f , -0.223f },
{6.075f , -0.105f },
{15f , 0f },
};
        /// <summary>
        /// Returns the IndexInOriginNoteList of each syllable that follows a predicted breath, or
        /// null when there are no syllables.
        /// </summary>
        public static List<int> PredictBreath(this QuantifiedScore score, float minNoteDurationInSec, float spTimeInSec)
        {
            List<int> predictedBreathSyllableIndices = new List<int>();
            // Syllables must be built before they are read.
            score.BuildSyllableList();
            List<QuantifiedSyllable> syllables = score.Syllables;
            if (syllables == null || syllables.Count == 0) return null;
            float canditateBreathDuration = 0;
            float minNoteWithBreathDuration = minNoteDurationInSec + spTimeInSec;
            for (int index = 0; index < syllables.Count; index++)
            {
                // A breath is only considered between two sung syllables, never after the last
                // one. The current syllable's final note must also last longer than the minimum
                // note time plus the breath time.
                if (index != syllables.Count - 1 && !syllables[index + 1].IsRest && !syllables[index].IsRest && CanSplit(syllables[index].Notes.Last(), minNoteWithBreathDuration, score.Header.Measure, score.Header.Tempo))
                {
                    if (syllables[index].ContainsPunctuation)
                    {
                        // Punctuation always takes a breath without scoring.
                        predictedBreathSyllableIndices.Add(syllables[index + 1].IndexInOriginNoteList);
                        canditateBreathDuration = 0;
                    }
                    else
                    {
                        float absoluteLength = MusicUtility.ConvertDurationToTime(syllables[index].Duration, score.Header.Measure, score.Header.Tempo);
                        float absoluteProbability = CalculateProbability(absoluteLength, AbsoluteLengthProbabilityMapping);
                        float relativeratioWithBefore = 0;
                        // The first syllable has no predecessor, so its ratio with the previous
                        // syllable stays 0 and the ratio with the next one decides.
                        if (index > 0)
                        {
                            relativeratioWithBefore = syllables[index].Duration / syllables[index - 1].Duration;
                        }
                        float relativeratioWithNext = syllables[index].Duration / syllables[index + 1].Duration;
                        float relativeProbability = CalculateProbability(Math.Max(relativeratioWithBefore, relativeratioWithNext), RelativeLengthProbabilityMapping);
                        // The current syllable counts toward the distance before that distance is
                        // scored.
                        canditateBreathDuration += absoluteLength;
                        float distanceProbability = CalculateProbability(canditateBreathDuration, DistanceProbabilityMapping);
                        // Example: a 1.05 s syllable (-0.223) that is three times its neighbour
                        // (-0.693), at 4.95 s since the last breath (-0.223), scores -0.0446 -
                        // 0.3465 - 0.0669 = -0.458. That is above -0.8, so a breath is added. At a
                        // ratio of 2 (-1.609) it scores -0.916 and none is added.
                        if (absoluteProbability * AbsoluteWeight + relativeProbability * RelativeWeight + distanceProbability * DistanceWeight > ProbabilityBar)
                        {
                            predictedBreathSyllableIndices.Add(syllables[index + 1].IndexInOriginNoteList);
                            canditateBreathDuration = 0;
                        }
                    }
                }
                else if (syllables[index].IsRest)
                {
                    // A rest counts as a breath, so the distance restarts.
                    canditateBreathDuration = 0;
                }
                else
                {
                    // A sung syllable where no breath can go still adds to the time since the last
                    // breath.
                    float absoluteLength = MusicUtility.ConvertDurationToTime(syllables[index].Duration, score.Header.Measure, score.Header.Tempo);
                    canditateBreathDuration += absoluteLength;
                }
            }
            return predictedBreathSyllableIndices;
        }
        /// <summary>
        /// 绝对值概率映射（一般步长）
        /// </summary>
        private static float CalculateProbability(float actualValue, Dictionary<float, float> probabilityMapping)
        {
            // This is a piecewise-linear lookup. Values below the first key take the first value,
            // values at or past the last key take the last value, and values in between
            // interpolate across the two surrounding keys. The first and last keys are treated as
            // the lowest and highest, so the tables must stay in ascending order. Example with the
            // absolute table: 0.675 lies between 0.525 and 0.825, giving -1.609 + 0.15 × 1.098 /
            // 0.3 = -1.06.
            float result = probabilityMapping.Values.First();
            int mapNum = probabilityMapping.Keys.Count;
            if (actualValue < probabilityMapping.Keys.First())
            {
                result = probabilityMapping.Values.First();
            }
            else if (actualValue >= probabilityMapping.Keys.Last())
            {
                result = probabilityMapping.Values.Last();
            }
            else
            {
                float[] keyArray = probabilityMapping.Keys.ToArray();
                for (int ix = 0; ix < mapNum - 1; ix++)
                {
                    float leftkey = keyArray[ix];
                    float rightkey = keyArray[ix + 1];
                    if (actualValue < rightkey)
                    {
                        float leftprob = probabilityMapping[leftkey];
                        float rightProb = probabilityMapping[rightkey];
                        result = (actualValue - leftkey) * (rightProb - leftprob) / (rightkey - leftkey) + leftprob;
                        break;
                    }
                }
            }
            return result;
        }
        private static bool CanSplit(QuantifiedNote note, float minSplitNoteDurationInSec, int measure, float tempo)
        {
            // True only when the note's length in seconds is strictly greater than the limit. A
            // note exactly at the limit cannot be split.
            if (MusicUtility.ConvertDurationToTime(note.NoteDuration, measure, tempo) > minSplitNoteDurationInSec)
                return true;
            return false;
        }
    }
}
