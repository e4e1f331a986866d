using System.Collections.Generic;
using System.Linq;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// A run of syllables sung without a cut silence inside it.
    /// </summary>
    public class FragmentFeature
    {
        public List<SyllableFeature> Syllables { get; set; } = new List<SyllableFeature>();

        public float RemovedSilenceTimeInSec { get; set; }

        /// <summary>
        /// From the start of the first syllable to the end of the last; 0 when empty.
        /// </summary>
        public float DurationInSec => Syllables.Count == 0 ? 0 : EndTimeInSec - Syllables.First().StartTimeInSec;

        public float EndTimeInSec => Syllables.Count == 0 ? 0 : Syllables.Last().EndTimeInSec;
    }
}
