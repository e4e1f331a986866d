using System.Linq;

namespace VeltaFen.Core.Text {
    public static class PinyinExtensions {
        /// <summary>
        /// The initial slot of a syllable that has no initial (a, ai, e, er, o, ou...).
        /// </summary>
        private const string ZeroInitial = "gs";

        private static readonly string[] Initials = { "zh", "ch", "sh", "b", "p", "m", "f", "d", "t", "n", "l", "g", "k", "h", "j", "q", "x", "r", "z", "c", "s", "y", "w" };

        /// <summary>
        /// Splits a toneless pinyin syllable into exactly three phones: the initial (y and w count
        /// as initials, none gives ZeroInitial), the first vowel of the final and the rest of the
        /// final; a one-vowel final fills both slots. Vowel phones end in "_". Examples: "zhang" is
        /// zh a_ ng_, "jiang" is j i_ ang_, "ma" is m a_ a_, "ju" is j v_ v_, "shi" is sh ib_ ib_,
        /// "si" is s if_ if_, "er" is gs er_ er_.
        /// </summary>
        public static Syllable ConvertPinyinWithoutToneToSyllable(this string pinyin) {
            var text = pinyin.Trim().ToLowerInvariant().Replace("ü", "v").Replace("u:", "v");
            var initial = Initials.FirstOrDefault(i => text.StartsWith(i) && text.Length > i.Length) ?? ZeroInitial;
            var final = initial == ZeroInitial ? text : text.Substring(initial.Length);
            // u after j, q, x and y is written for ü.
            if ("j q x y".Split(' ').Contains(initial) && final.StartsWith("u")) {
                final = "v" + final.Substring(1);
            }
            // The i after zh, ch, sh, r and after z, c, s is the apical vowel, not i.
            if (final == "i" && "zh ch sh r".Split(' ').Contains(initial)) {
                final = "ib";
            } else if (final == "i" && "z c s".Split(' ').Contains(initial)) {
                final = "if";
            }
            var head = final == "ib" || final == "if" || final == "er" ? final : final.Substring(0, 1);
            var tail = final.Length > head.Length ? final.Substring(head.Length) : head;

            var syllable = new Syllable();
            syllable.PhoneSeq.Add(new Phone { Data = initial });
            syllable.PhoneSeq.Add(new Phone { Data = head + "_" });
            syllable.PhoneSeq.Add(new Phone { Data = tail + "_" });
            return syllable;
        }
    }
}
