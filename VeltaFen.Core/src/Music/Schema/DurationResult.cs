using System.Collections.Generic;
using VeltaFen.Core.Text;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// Timing of a score's root words (sung syllables and silences) as found by an IScoreAnalyzer.
    /// </summary>
    public class DurationResult
    {
        public List<DurationItem> DurationItemList { get; set; } = new List<DurationItem>();
    }

    public class DurationItem
    {
        /// <summary>
        /// The sung word, or null for a silence.
        /// </summary>
        public RootWord RootWordItem { get; set; }

        public float StartTimeInSec { get; set; }

        /// <summary>
        /// The duration in seconds of each phone of the root word, in order.
        /// </summary>
        public List<float> DurationList { get; set; } = new List<float>();

        /// <summary>
        /// Pitch in Hz per 5 ms frame over the item.
        /// </summary>
        public IEnumerable<float> F0List { get; set; } = new List<float>();
    }

    public class RootWord
    {
        public Syllable Syllable { get; set; }
    }
}
