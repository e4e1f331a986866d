// Stand-in for the CNDictionary.Core library (hanzi to pinyin, not served): the members that
// VeltaFen.Core calls. The table pinyin.txt beside it holds all 6763 characters of GB 2312
// (levels 1 and 2), one line per toneless syllable; their readings (the first one the package
// gives for each character) come from the data of the npm package "pinyin" 4.0.0, MIT licence.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CNDictionary.Core
{
    /// <summary>
    /// One translated character and its pinyin without tone.
    /// </summary>
    public class PinyinItem
    {
        public string Character { get; set; }

        public string PinYin { get; set; }
    }

    public class CNDictionary
    {
        private static readonly Lazy<Dictionary<char, string>> Table = new Lazy<Dictionary<char, string>>(LoadTable);

        /// <summary>
        /// Returns one item per character that has a reading, in text order; characters without
        /// one (punctuation, letters, rare characters) give no item.
        /// </summary>
        public IList<PinyinItem> Translate(string text)
        {
            var items = new List<PinyinItem>();
            foreach (var c in text)
            {
                if (Table.Value.TryGetValue(c, out var pinyin))
                {
                    items.Add(new PinyinItem { Character = c.ToString(), PinYin = pinyin });
                }
            }

            return items;
        }

        private static Dictionary<char, string> LoadTable()
        {
            var table = new Dictionary<char, string>();
            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("CNDictionary.Core.pinyin.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split(' ');
                    foreach (var c in parts[1])
                    {
                        table[c] = parts[0];
                    }
                }
            }

            return table;
        }
    }
}
