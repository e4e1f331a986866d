/*
 * Tests the singing SSML converter and normalizer. Params builds phone start times and a pitch
 * sequence. Convert turns lyric text and those params into SSML whose prosody_template element
 * holds the text and a base64 templateStream, and the first test reads that stream field by field
 * with a BinaryReader. Normalize then removes the stream from the SSML, names the template
 * instead, and returns the template and score bytes in a dump keyed by voice.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Speech.Synthesis.Singing;
using VeltaFen.Core.Music.Schema;
using VeltaFen.Core.Text;
using Xunit;

namespace SingingTool.Tests.Speech
{
    public class SingingSsmlTests
    {
        /// <summary>
        /// Namespace of the prosody_template element.
        /// </summary>
        private static readonly XNamespace Mstts = "http://www.w3.org/2001/mstts";

        // 你 sung from 0.2 s after a silence, with three 5 ms pitch frames; ei_ is not in the
        // phone set and is left out of the template.
        private static SingingSynthesisParams Params(string scoreBase64 = null)
        {
            var durations = new PhoneDuration();
            foreach (var (phone, start) in new[] { ("sil", 0f), ("n", 0.2f), ("i_", 0.3f), ("ei_", 0.4f), ("i_", 0.5f) })
            {
                durations.PhoneDurationItemList.Add(new PhoneDurationItem { PhoneItem = new Phone { Data = phone }, StartTimeInSec = start });
            }
            // There are three f0 frames, and the first one is 0.
            var f0 = new F0Sequence { F0Value = new() { 0f, 220f, 230f } };
            return new SingingSynthesisParams(durations, f0, scoreBase64) { Language = "zh-CN", VoiceFont = "Singer" };
        }

        [Fact]
        public void ConvertWritesATemplateOfThePhonesAndTimes()
        {
            var ssml = XElement.Parse(SingingSsmlConverter.Instance.Convert("你。", Params()));
            var template = ssml.Descendants(Mstts + "prosody_template").Single();
            // The voice element takes its name from VoiceFont.
            Assert.Equal("Singer", ssml.Elements().Single().Attribute("name").Value);
            // The full stop comes back as a comma in the template text.
            Assert.Equal("你，", template.Value);

            // Phone ids come from the zh-CN phone set embedded in the converter's assembly.
            var ids = XDocument.Load(typeof(SingingSsmlConverter).Assembly.GetManifestResourceStream("Speech.Synthesis.Singing.Resources.PhoneSets.zhCN.phoneset.xml"))
                .Root.Elements("phone").ToDictionary(p => p.Attribute("name").Value, p => short.Parse(p.Attribute("id").Value));
            var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(template.Attribute("templateStream").Value)));
            // 10 bytes of UTF-16 hold the 5 characters of the language, in lower case.
            Assert.Equal("zh-cn", Encoding.Unicode.GetString(reader.ReadBytes(10)));
            Assert.True(reader.ReadBoolean());
            Assert.Equal(3u, reader.ReadUInt32());
            // Each f0 frame is stored as its natural log, and 0 stays 0.
            Assert.Equal(new[] { 0f, MathF.Log(220), MathF.Log(230) }, new[] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() });
            Assert.Equal(4u, reader.ReadUInt32());
            // sil is written as the phone named -sil-, and ei_ is dropped, which leaves 4 phones.
            Assert.Equal(new[] { ids["-sil-"], ids["n"], ids["i_"], ids["i_"] }, Enumerable.Range(0, 4).Select(_ => reader.ReadInt16()));
            // Start times are in 5 ms units: 0.2 s / 0.005 = 40, 0.3 s gives 60 and 0.5 s gives
            // 100.
            Assert.Equal(new uint[] { 0, 40, 60, 100 }, Enumerable.Range(0, 4).Select(_ => reader.ReadUInt32()));
        }

        [Fact]
        public void NormalizeHandsOutTheTemplateAndScorePerVoice()
        {
            var score = Convert.ToBase64String(new byte[] { 1, 2, 3 });
            var ssml = SingingSsmlConverter.Instance.Convert("你", Params(score));
            // These are the template bytes before normalizing, kept to compare with what the dump
            // hands out.
            var template = Convert.FromBase64String(XElement.Parse(ssml).Descendants(Mstts + "prosody_template").Single().Attribute("templateStream").Value);

            var normalized = XElement.Parse(new SingingTemplateSsmlNormalizer().Normalize(ssml, out var dump));
            // The dump is disposable, so it is released after the checks.
            using (dump)
            {
                var pack = dump["Singer"].Single();
                var element = normalized.Descendants(Mstts + "prosody_template").Single();
                Assert.Equal(pack.TemplateName, element.Attribute("template").Value);
                // The inline stream is removed, and the element names the template instead.
                Assert.Null(element.Attribute("templateStream"));
                Assert.Equal(pack.TemplateName + ".tmpl", pack.TemplateFileName);
                Assert.Equal(pack.TemplateName + ".mss", pack.ScoreFileName);
                Assert.Equal(template, ((MemoryStream)pack.TemplateBinary).ToArray());
                // The score pack holds the bytes that were passed in as base64.
                Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)pack.ScoreBinary).ToArray());
            }
        }
    }
}
