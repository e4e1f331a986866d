/*
 * Reverses the converter's embedding. It parses SSML, moves the Base64 template and score of each
 * mstts:prosody_template element into in-memory packs, and groups the packs by voice name. Each
 * such element gets a "template" attribute naming its pack in place of the two stream attributes.
 * The rewritten SSML is returned with a dump that owns the packs. Nodes are first flattened in
 * pre-order and then walked backwards, so a voice element is reached only after the elements
 * inside it, and it claims every pack collected since the previous named voice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Speech.Synthesis.Core;

namespace Speech.Synthesis.Singing
{
    public interface ITemplatePack : IDisposable
    {
        Stream TemplateBinary { get; }

        string TemplateName { get; }

        string TemplateFileName { get; }

        Stream ScoreBinary { get; }

        string ScoreFileName { get; }
    }

    public interface ISingingTemplateDump : IDisposable
    {
        IEnumerable<string> UsedFontNames { get; }

        /// <summary>
        /// Returns the packs collected under one voice name.
        /// </summary>
        IEnumerable<ITemplatePack> this[string key] { get; }
    }

    public class InMemoryTemplatePack : ITemplatePack
    {
        /// <summary>
        /// The suffixes are appended to TemplateName to form the template and score file names.
        /// </summary>
        private const string TemplateSufix = ".tmpl";
        private const string SocreSufix = ".mss";

        public InMemoryTemplatePack(string templateBase64Str, string scoreBase64Str)
        {
            // A null or empty string gives a null stream; Convert.FromBase64String throws
            // FormatException on text that is not valid Base64.
            this.TemplateBinary = string.IsNullOrEmpty(templateBase64Str) ? null : new MemoryStream(Convert.FromBase64String(templateBase64Str));
            this.ScoreBinary = string.IsNullOrEmpty(scoreBase64Str) ? null : new MemoryStream(Convert.FromBase64String(scoreBase64Str));
            // The name is a new GUID, an underscore and a number from 0 to 999 taken from a Random
            // seeded with the current millisecond.
            this.TemplateName = $"{Guid.NewGuid().ToString()}_{new Random(DateTimeOffset.UtcNow.Millisecond).Next(1000)}";
        }

        public Stream TemplateBinary { get; }

        public string TemplateName { get; }

        public string TemplateFileName => this.TemplateName + InMemoryTemplatePack.TemplateSufix;

        public Stream ScoreBinary { get; }

        public string ScoreFileName => this.TemplateName + InMemoryTemplatePack.SocreSufix;

        public void Dispose()
        {
            this.TemplateBinary?.Dispose();
        }
    }

    /// <summary>
    /// Dump of template &amp; score data from SSML
    /// </summary>
    internal class SingingTemplateDump : ISingingTemplateDump
    {
        /// <summary>
        /// Maps each voice name to its packs; this dump owns them and disposes them in Dispose.
        /// </summary>
        private readonly IDictionary<string, IList<ITemplatePack>> dumpDict;

        public SingingTemplateDump(IDictionary<string, IList<ITemplatePack>> dumpDict)
        {
            this.dumpDict = dumpDict;
        }

        public void Dispose()
        {
            // Disposes every pack stored under every voice name.
            foreach (var key in this.UsedFontNames)
            {
                foreach(var item in this[key])
                {
                    item.Dispose();
                }
            }
        }

        public IEnumerable<string> UsedFontNames => this.dumpDict.Keys;

        /// <summary>
        /// An unknown voice name throws KeyNotFoundException.
        /// </summary>
        public IEnumerable<ITemplatePack> this[string key] => this.dumpDict[key];
    }

    public class SingingTemplateSsmlNormalizer : ISsmlNormalizer<ISingingTemplateDump>
    {
        private string NormalizeNExtractFontTemplateMapping(string ssml, Dictionary<string, IList<ITemplatePack>> dumpDict)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ssml);
            var previsitPlain = ToPlain(doc.DocumentElement);
            var currentFont = new List<ITemplatePack>();

            // The walk runs backwards over the pre-order list, so the packs inside a voice are
            // collected before that voice element is reached.
            for (int index = previsitPlain.Count - 1; index >= 0; index--)
            {
                if (previsitPlain[index].Name == "mstts:prosody_template")
                {
                    // A missing or empty attribute stays an empty string, which gives the pack a
                    // null stream.
                    var tmpl = string.Empty;
                    var score = string.Empty;
                    var tmplAttr = previsitPlain[index].Attributes?["templateStream"];
                    var scoreAttr = previsitPlain[index].Attributes?["scoreStream"];
                    if (!string.IsNullOrEmpty(tmplAttr?.Value))
                    {
                        tmpl = tmplAttr.Value;
                    }
                    if (!string.IsNullOrEmpty(scoreAttr?.Value))
                    {
                        score = scoreAttr.Value;
                    }
                    var dumpedTmpl = new InMemoryTemplatePack(tmpl, score);
                    currentFont.Add(dumpedTmpl);
                    // The pack's generated name replaces the Base64 payloads, so later stages
                    // refer to the data only by name.
                    var append = doc.CreateAttribute("template");
                    append.Value = dumpedTmpl.TemplateName;
                    previsitPlain[index].Attributes.Append(append);
                    previsitPlain[index].Attributes.Remove(tmplAttr);
                    previsitPlain[index].Attributes.Remove(scoreAttr);
                }
                else if (previsitPlain[index].Name == "voice")
                {
                    // A voice with no name is skipped, and the packs collected so far pass on to
                    // the next named voice.
                    if (!string.IsNullOrEmpty(previsitPlain[index].Attributes?["name"]?.Value))
                    {
                        var font = previsitPlain[index].Attributes["name"].Value;
                        // Packs of a repeated voice name are merged. For voice A holding T1 and T2
                        // followed by another A holding T3, the list becomes [T2, T1, T3].
                        if (dumpDict.TryGetValue(font, out var earlierPacks))
                        {
                            currentFont.AddRange(earlierPacks);
                        }

                        dumpDict[font] = currentFont;
                        currentFont = new List<ITemplatePack>();
                    }
                }
            }

            using (StringWriter stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    doc.WriteTo(xmlWriter);
                    xmlWriter.Flush();
                    // The string is taken after Flush and before the writers are disposed.
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }

        private List<XmlNode> ToPlain(XmlElement root)
        {
            // Pre Visit Add
            Stack<XmlNode> stack = new Stack<XmlNode>();
            // The flat list includes text and other child nodes as well as elements, but not
            // attributes.
            List<XmlNode> result = new List<XmlNode>();
            stack.Push(root);

            while (stack.Count != 0)
            {
                var node = stack.Pop();

                result.Add(node);

                if (node.HasChildNodes)
                {
                    // Children are pushed last-first, so the first child is popped next, which
                    // keeps the list in document order.
                    for (int i = node.ChildNodes.Count - 1; i >= 0; i--)
                    {
                        stack.Push(node.ChildNodes[i]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The caller owns dump and must dispose it to release the template streams.
        /// </summary>
        public string Normalize(string ssmlText, out ISingingTemplateDump dump)
        {
            // Each call uses a fresh map, so dumps from different calls never share packs.
            Dictionary<string, IList<ITemplatePack>> dumpDict = new Dictionary<string, IList<ITemplatePack>>();
            var normalized = this.NormalizeNExtractFontTemplateMapping(ssmlText, dumpDict);
            dump = new SingingTemplateDump(dumpDict);

            return normalized;
        }
    }
}
