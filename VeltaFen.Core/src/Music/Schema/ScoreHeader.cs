using System;
using System.IO;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// Tempo and metre of a score, read from the first line of a tab-separated score text.
    /// </summary>
    public class ScoreHeader
    {
        /// <summary>
        /// Sixty seconds times one thousand.
        /// </summary>
        const int MillisecondsPerMinute = 60000;

        public float Tempo { get; set; }

        /// <summary>
        /// 一個 quarter note 是幾分音符
        /// </summary>
        public int NotesPerBeat { get; set; }
        /// <summary>
        /// 在一個 staff 當中有幾拍
        /// </summary>
        public int BeatsPerSection { get; set; }
        /// <summary>
        /// Tonality  Base Pitch
        /// </summary>
        public String BasePitch { get; set; }
        /// <summary>
        /// Tempo Measurement 1 – Quarter notes per Beat 
        /// Tempo Measurement 2 - Measure Length
        /// Tempo Measurement 3 - Quarter notes per minute
        /// Tempo Measurement 4 - Quarter notes per second
        /// </summary>
        public int Measure { get; set; }

        public ScoreHeader()
        {
        }

        /// <summary>
        /// Only the first line is read, and only when its first field is "header" and
        /// MusicUtility.CheckScore accepts the fields; otherwise every property keeps its default.
        /// </summary>
        public ScoreHeader(string score)
        {
            StringReader sr = new StringReader(score);
            string line = sr.ReadLine();

            if (line != null)
            {
                // Empty entries are dropped, so doubled tabs do not shift the field positions.
                String[] s = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                // Fields 1 to 5 are read by position; Convert throws on text that is not a number.
                if (s.Length > 0 && s[0].Equals("header") && MusicUtility.CheckScore(s, s.Length))
                {
                    this.Tempo = Convert.ToSingle(s[1]);
                    this.NotesPerBeat = Convert.ToInt32(s[2]);
                    this.BeatsPerSection = Convert.ToInt32(s[3]);
                    this.BasePitch = s[4];
                    this.Measure = Convert.ToInt32(s[5]);
                }
            }
        }
    }
}
