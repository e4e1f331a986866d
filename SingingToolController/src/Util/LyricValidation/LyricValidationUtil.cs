using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SingingTool.Controller.Util.LyricValidation
{
    /// <summary>
    /// Lyrics as the singing engine reads them: one lyric unit per note, which is one Chinese
    /// character with a reading in the pinyin table, or the slur mark "-" that carries the previous
    /// syllable on. The engine's punctuation and white space separate units; anything else (latin
    /// letters, digits, rare characters) is illegal. Pronunciations are toneless pinyin syllables.
    /// </summary>
    public static class LyricValidationUtil
    {
        public const string SlurLyric = "-";

        private const string Separators = ",，?？.。!！";

        private static readonly CNDictionary.Core.CNDictionary Dictionary = new CNDictionary.Core.CNDictionary();

        /// <summary>
        /// Every reading of the table, gathered from the whole CJK block, and the syllables that the
        /// table's source (npm pinyin 4.0.0) gives only as other readings of characters (谁 shei).
        /// </summary>
        private static readonly Lazy<HashSet<string>> Syllables = new Lazy<HashSet<string>>(() =>
            new HashSet<string>(Dictionary.Translate(new string(Enumerable.Range(0x4E00, 0x9FFF - 0x4E00 + 1).Select(c => (char)c).ToArray())).Select(p => p.PinYin)
                .Concat("chua dei den eng fiao hng kei lia lo me n nun shei zhei".Split(' '))));

        /// <summary>
        /// The reading of the lyric's first character, or null when it has none.
        /// </summary>
        public static string GetPronouncing(string lyric)
        {
            var items = Dictionary.Translate(lyric ?? string.Empty);
            return items.Count > 0 ? items[0].PinYin : null;
        }

        /// <summary>
        /// True when the text holds characters that are neither lyric units nor separators;
        /// validatedLyric is the text without white space.
        /// </summary>
        public static bool HasIllegalCharacter(string text, out string illegalCharacters, out string validatedLyric)
        {
            var illegal = new StringBuilder();
            var validated = new StringBuilder();
            foreach (char c in text.Where(c => !char.IsWhiteSpace(c)))
            {
                validated.Append(c);
                if (!IsLyricUnit(c) && Separators.IndexOf(c) < 0)
                {
                    illegal.Append(c);
                }
            }
            illegalCharacters = illegal.ToString();
            validatedLyric = validated.ToString();
            return illegal.Length > 0;
        }

        /// <summary>
        /// The lyric units of the text in order, one per note; separators and illegal characters
        /// give none.
        /// </summary>
        public static List<string> ConvertToNoteLyricList(string text)
        {
            return text.Where(IsLyricUnit).Select(c => c.ToString()).ToList();
        }

        public static bool IsLegalLyricForEngine(string lyric)
        {
            return !HasIllegalCharacter(lyric, out _, out _) && ConvertToNoteLyricList(lyric).Count > 0;
        }

        public static bool IsLegalPronouncing(string pronouncing)
        {
            return Syllables.Value.Contains(pronouncing);
        }

        private static bool IsLyricUnit(char c)
        {
            return c == SlurLyric[0] || Dictionary.Translate(c.ToString()).Count == 1;
        }
    }
}
