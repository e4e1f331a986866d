/*
 * Contract returning lists of Sentence for raw text, with an optional Language.
 */
using System.Collections.Generic;

namespace VeltaFen.Core.Text
{
    public interface ITextAnalyzer
    {
        List<Sentence> GetPronunciation(string rawText);

        List<Sentence> GetPronunciation(string rawText, Language lang);
    }
}
