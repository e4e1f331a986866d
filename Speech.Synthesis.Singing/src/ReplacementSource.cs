/*
 * Supplies per-language regex replacement rules for text normalization from a fixed in-memory
 * table. The table is exposed through one lazily created instance. Only Chinese has rules, and any
 * other language yields an empty sequence.
 */
using VeltaFen.Core.Text;
using System;
using System.Collections.Generic;

namespace Speech.Synthesis.Singing
{
    public class ReplacementRule
    {
        public string Pattern;
        public string Target;
    }

    public interface IReplacementSource
    {
        IEnumerable<ReplacementRule> ListRule(Language language);
    }

    internal class ReplacementSource : IReplacementSource
    {
        private readonly IDictionary<Language, IList<ReplacementRule>> replacementData = new Dictionary<Language, IList<ReplacementRule>>
        {
            {
                Language.ZhCn,
                new [] {
                    new ReplacementRule {
                        // The pattern is a regex character class, so each listed character is
                        // replaced on its own by the full-width comma.
                        Pattern = @"[？。！#￥&%*]",
                        Target = "，"
                    }
                }
            }
        };

        /// <summary>
        /// The constructor is private, so Instance is the only way to get this source.
        /// </summary>
        private ReplacementSource()
        { }

        public IEnumerable<ReplacementRule> ListRule(Language language)
        {
            // ListRule is an iterator, so the lookup runs only when the result is enumerated.
            if(this.replacementData.TryGetValue(language, out var rules))
            {
                foreach(var rule in rules)
                {
                    yield return rule;
                }
            }
        }

        private static readonly Lazy<IReplacementSource> LazyInstance = new Lazy<IReplacementSource>(() => new ReplacementSource());

        public static IReplacementSource Instance => ReplacementSource.LazyInstance.Value;
    }
}
