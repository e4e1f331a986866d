using System.Collections.Generic;
using System.Linq;
using VeltaFen.Core.Music.Schema;

namespace VeltaFen.Core.Music
{
    /// <summary>
    /// A score as timed syllable fragments, ready to be cut into clips for synthesis.
    /// </summary>
    public class ScoreTemplate
    {
        public Header Header { get; set; } = new Header();

        public List<FragmentFeature> Fragments { get; set; } = new List<FragmentFeature>();

        /// <summary>
        /// The sum of the fragments' durations.
        /// </summary>
        public float DurationInSec => Fragments.Sum(f => f.DurationInSec);
    }
}
