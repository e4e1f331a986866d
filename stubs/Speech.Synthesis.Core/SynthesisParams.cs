// Stand-in for the Speech.Synthesis.Core library (not served): the synthesis parameters that
// Speech.Synthesis.Singing reads.
using System.Globalization;

namespace Speech.Synthesis.Core.Params
{
    /// <summary>
    /// An emotion category, written by name into the SSML; None writes none.
    /// </summary>
    public enum Emotion
    {
        None
    }

    /// <summary>
    /// An echo scene, written by name into the SSML; None writes none.
    /// </summary>
    public enum EchoScene
    {
        None
    }

    public class SynthesisParams
    {
        /// <summary>
        /// The SSML language, such as "zh-CN"; it also picks the phone set.
        /// </summary>
        public string Language { get; set; } = "zh-CN";

        /// <summary>
        /// The change of speaking rate, 0 for the default; 0.2 is 20 % faster.
        /// </summary>
        public double Rate { get; set; }

        /// <summary>
        /// Rate as an SSML prosody rate value, such as "+20%" or "-10%".
        /// </summary>
        public string RateString => Rate.ToString("+0.##%;-0.##%;0%", CultureInfo.InvariantCulture);

        public Emotion Emotion { get; set; }

        public EchoScene EchoScene { get; set; }

        /// <summary>
        /// The voice name written into the SSML voice element.
        /// </summary>
        public string VoiceFont { get; set; }
    }
}
