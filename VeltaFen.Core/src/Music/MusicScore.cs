/*
 * Builds a score from tab-separated text. The header and the note rows are read from the same
 * string, and each note row becomes a ScoreItem. The lyrics of those items can then be joined back
 * into a single string. Parsing either succeeds for every row or leaves ScoreItemList null, never
 * a partial list.
 */
using VeltaFen.Core.Music.Schema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace VeltaFen.Core.Music
{
    public class MusicScore
    {
        public MusicScore(string score)
        {
            Header = new ScoreHeader(score);
            // This is null when any row fails the check or parsing throws, so anything that reads
            // ScoreItemList must handle null.
            ScoreItemList = ParseScoreItemList(score);
        }
        public ScoreHeader Header { get; set; }
        /// <summary>
        /// 主旋律的音符、音素信息
        /// </summary>
        public List<ScoreItem> ScoreItemList { get; set; }
        public List<ScoreItem> ParseScoreItemList(string score)
        {
            try
            {
                List<ScoreItem> list = new List<ScoreItem>();
                using (var sr = new StringReader(score))
                {
                    string line = string.Empty;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // RemoveEmptyEntries collapses runs of tabs, so a line made only of tabs
                        // yields no fields and is skipped below.
                        string[] data = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (data.Length == 0)
                        {
                            continue; // 如果每行为空，则当做无效行跳过
                        }

                        // The match is exact and case-sensitive, so a row whose first field is
                        // "Header" goes on to the check.
                        if (data[0].Equals("header"))
                        {
                            continue; // 如果是头信息，则略过
                        }

                        // A single bad row rejects the whole score. The field count is passed
                        // along with the fields.
                        if (!MusicUtility.CheckScore(data, data.Length)) // 校验数据的完整性
                        {
                            return null;
                        }

                        // The item is built from the raw line, not from the split fields.
                        ScoreItem item = new ScoreItem(line);
                        list.Add(item);
                    }
                }

                return list;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public string ToLyric()
        {
            StringBuilder result = new StringBuilder();
            if (ScoreItemList != null && ScoreItemList.Count > 0)
            {
                foreach (ScoreItem scoreItem in ScoreItemList)
                {
                    if (!string.IsNullOrEmpty(scoreItem.Lyric))
                    {
                        result.Append(scoreItem.Lyric);
                    }
                }
            }
            // Lyrics are joined with no separator. With a null or empty list the result is an
            // empty string.
            return result.ToString().Trim();
        }
    }
}
