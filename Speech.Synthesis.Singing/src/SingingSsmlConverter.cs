/*
 * Turns plain lyric text and singing parameters into an SSML document. Convert applies the
 * language's replacement rules, XML-escapes the result and, when the parameters carry phone
 * durations, encodes them into a prosody template stored back on the parameters as Base64. The
 * text is then wrapped from the inside out in the custom prosody template, rate, emotion, echo
 * setting and voice elements, and finally in speak with xml:lang. Instance uses the embedded phone
 * sets and built-in rules, while the public constructor lets callers inject both.
 */
using Speech.Synthesis.Core;
using Speech.Synthesis.Core.Params;
using System;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;

namespace Speech.Synthesis.Singing
{
    public class SingingSsmlConverter : ISsmlConverter<SingingSynthesisParams>
    {
        /// <summary>
        /// In every template, {0} is the inner content and {1}… are attribute values. The echo and
        /// emotion elements are placed before the content instead of wrapping it.
        /// </summary>
        private const string EchoSettingTemplate = @"<mstts:echosetting scene=""{1}""/>{0}";
        private const string EmotionTemplate = @"<emo:emotion><emo:category name=""{1}"" value=""1.0"" /></emo:emotion>{0}";
        /// <summary>
        /// replace_pitch_duration becomes "true" whenever TemplateBase64 is non-null.
        /// </summary>
        private const string CustomProsodyTemplate = @"<mstts:prosody_template templateStream=""{1}"" scoreStream=""{2}"" replace_pitch_duration=""{3}"">{0}</mstts:prosody_template>";
        private const string ProsodyTemplate = @"<prosody rate=""{1}"">{0}</prosody>";
        private const string VoicingTemplate = @"<voice name=""{1}"">{0}</voice>";
        private const string SpeakTemplate = @"<speak version=""1.0"" xmlns=""http://www.w3.org/2001/10/synthesis"" xmlns:mstts=""http://www.w3.org/2001/mstts"" xmlns:emo=""http://www.w3.org/2009/10/emotionml"" xml:lang=""{1}"">{0}</speak>";

        private readonly ProsodyTemplateEncoder templateEncoder;
        private readonly IReplacementSource replacementSource;

        private static readonly Lazy<SingingSsmlConverter> LazyInstance = new Lazy<SingingSsmlConverter>(() => new SingingSsmlConverter());

        public static SingingSsmlConverter Instance { get { return SingingSsmlConverter.LazyInstance.Value; } }

        internal SingingSsmlConverter()
        {
            this.templateEncoder = new ProsodyTemplateEncoder();
            this.replacementSource = ReplacementSource.Instance;
        }

        public SingingSsmlConverter(PhoneSetGetter phoneSetGetter, IReplacementSource replacementSource)
        {
            this.templateEncoder = new ProsodyTemplateEncoder(phoneSetGetter, false);
            this.replacementSource = replacementSource;
        }

        public string Convert(string rawText, SingingSynthesisParams param)
        {
            // An empty string is also rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(rawText))
            {
                throw new ArgumentNullException(nameof(rawText));
            }

            if (param == null)
            {
                throw new ArgumentNullException(nameof(param));
            }

            // Normalize
            var ssml = System.Security.SecurityElement.Escape(this.NormalizeText(rawText, param.Language));

            // ProcessParam must run before TemplateBase64 is checked below. When durations are
            // present, it overwrites any template passed to the constructor.
            this.ProcessParam(param);
            // With neither a template nor a score, the escaped text is used bare.
            var prosodyAdded = string.IsNullOrEmpty(param.TemplateBase64) && string.IsNullOrEmpty(param.ScoreBase64) ?
                ssml :
                string.Format(
                    CustomProsodyTemplate,
                    ssml,
                    param.TemplateBase64 ?? string.Empty,
                    param.ScoreBase64 ?? string.Empty,
                    param.TemplateBase64 == null ? "false" : "true");

            // A rate within 0.001 of zero counts as no rate change, and no prosody element is
            // added.
            var speedAdded = Math.Abs(param.Rate) < 0.001 ? prosodyAdded : string.Format(ProsodyTemplate, prosodyAdded, param.RateString);
            var emotionAdded = param.Emotion == Emotion.None ? speedAdded : string.Format(EmotionTemplate, speedAdded, param.Emotion.ToString());
            // The echo scene is written by its enum member name.
            var echoScened = param.EchoScene == EchoScene.None ? emotionAdded : string.Format(EchoSettingTemplate, emotionAdded, Enum.GetName(typeof(EchoScene), param.EchoScene));
            // The voice element is always emitted, even when no emotion, rate or echo is set.
            var voicingAdded = string.Format(VoicingTemplate, echoScened, param.VoiceFont);
            return string.Format(SpeakTemplate, voicingAdded, param.Language);
        }

        private void ProcessParam(SingingSynthesisParams singingParam)
        {
            // A template is generated only when there is at least one duration item.
            if (singingParam.PhoneDurations?.PhoneDurationItemList?.Any() == true)
            {
                byte[] tmpl = this.templateEncoder.GenerateProsodyTemplate(
                    singingParam.PhoneDurations,
                    singingParam.Language.ToLower(),
                    singingParam.F0ValueList?.F0Value);

                singingParam.TemplateBase64 = System.Convert.ToBase64String(tmpl);
            }
        }

        private string NormalizeText(string inputText, string language)
        {
            // A null source, which the public constructor allows, leaves the text unchanged.
            if(this.replacementSource == null)
            {
                return inputText;
            }

            // Hyphens are removed and the name is parsed ignoring case, so "zh-CN" becomes
            // Language.ZhCn. A tag that does not parse falls back to the enum's default value.
            var languageInited = Enum.TryParse<VeltaFen.Core.Text.Language>(language.Replace("-", string.Empty), true, out var result) ? result : default(VeltaFen.Core.Text.Language);
            foreach (var rule in this.replacementSource.ListRule(languageInited))
            {
                // Null rules and rules with an empty pattern are skipped.
                if(!string.IsNullOrEmpty(rule?.Pattern))
                {
                    inputText = Regex.Replace(inputText, rule.Pattern, rule.Target);
                }
            }

            return inputText;
        }
    }
}
