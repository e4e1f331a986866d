/*
 * Holds singing-specific synthesis parameters: either a ready Base64 prosody template, or phone
 * durations and F0 values for the converter to encode, optionally with a Base64 score.
 * TemplateBase64 and ScoreBase64 can be set only inside this assembly, which is how the converter
 * stores the generated template.
 */
using Speech.Synthesis.Core.Params;
using VeltaFen.Core.Music;
using VeltaFen.Core.Music.Schema;

namespace Speech.Synthesis.Singing
{
    public class SingingSynthesisParams : SynthesisParams
    {
        public string TemplateBase64 { get; internal set; }

        public string ScoreBase64 { get; internal set; }

        public PhoneDuration PhoneDurations { get; set; }

        public F0Sequence F0ValueList { get; set; }

        public SingingSynthesisParams(string tmplBase64) : base()
        {
            this.TemplateBase64 = tmplBase64;
        }

        /// <summary>
        /// TemplateBase64 stays null here until the converter generates it from these durations.
        /// </summary>
        public SingingSynthesisParams(PhoneDuration phoneDutationItemList, F0Sequence f0ValueList)
            : base()
        {
            this.PhoneDurations = phoneDutationItemList;
            this.F0ValueList = f0ValueList;
        }

        public SingingSynthesisParams(PhoneDuration phoneDutationItemList, F0Sequence f0ValueList, string scoreBase64)
            : base()
        {
            this.PhoneDurations = phoneDutationItemList;
            this.F0ValueList = f0ValueList;
            this.ScoreBase64 = scoreBase64;
        }
    }
}
