/*
 * Models one note of a numbered-notation score: a numbered key with accidental, an octave mark, a
 * beat count and an optional lyric. The constructors parse text through ParseNoteKey and
 * ParseNoteOctave, and ToNoteValueString and ToPitchOffsetEnum turn the parsed values back into
 * the same text forms, so a natural or sharp note and its octave mark survive a round trip.
 */
using VeltaFen.Core.Music.Numbered;
using System;
using System.Globalization;

namespace VeltaFen.Core.Music.Schema
{
    public class ScoreItem
    {
        public Key NoteValue { get; set; }
        public Octave PitchOffset { get; set; }
        public float Beats { get; set; }
        public String Lyric { get; set; }

        public ScoreItem()
        {
        }
        /// <summary>
        /// A tab-separated note line is split and parsed when its first field is not "header" and
        /// MusicUtility.CheckScore accepts it; otherwise all properties keep their defaults.
        /// </summary>
        public ScoreItem(string scoreLine)
        {
            // RemoveEmptyEntries collapses runs of tabs, so an empty field shifts the later ones
            // left instead of being kept as blank.
            String[] s = scoreLine.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Header lines are left to ScoreHeader; the length test comes first so s[0] is never
            // read from an empty split.
            if (s.Length > 0 && !s[0].Equals("header") && MusicUtility.CheckScore(s, s.Length))
            {
                // Fields 1 and 2 are indexed directly, so a line with fewer than three fields
                // throws IndexOutOfRangeException unless CheckScore has refused it first.
                this.NoteValue = ParseNoteKey(s[0]);
                this.PitchOffset = ParseNoteOctave(s[1]);
                // Convert.ToSingle uses the current culture, so "1.5" parses as one and a half
                // only where the decimal separator is a point.
                this.Beats = Convert.ToSingle(s[2]);

                // Lyric is taken only with exactly four fields; with five or more it stays null.
                if (s.Length == 4)
                {
                    this.Lyric = s[3];
                }
            }
        }

        public ScoreItem(string noteValueString, string pitchOffset, float beats)
        {
            this.NoteValue = ParseNoteKey(noteValueString);
            this.PitchOffset = ParseNoteOctave(pitchOffset);
            this.Beats = beats;
        }

        public ScoreItem(string noteValueString, string pitchOffset, float beats, string lyric)
        {
            this.NoteValue = ParseNoteKey(noteValueString);
            this.PitchOffset = ParseNoteOctave(pitchOffset);
            this.Beats = beats;
            this.Lyric = lyric;
        }

        /// <summary>
        /// Gives the numbered digit with a half step shown as .5; a sharp 4 gives "4.5", a flat 4
        /// gives "3.5", always with a point as in the NumberToPitchOffset keys.
        /// </summary>
        public string ToNoteValueString()
        {
            String s = String.Empty;

            switch (this.NoteValue.Accidental)
            {
                case Accidental.Natural:
                    s = ((int)this.NoteValue.KeyNotation).ToString();
                    break;

                case Accidental.Sharp:
                    s = ((int)this.NoteValue.KeyNotation + 0.5).ToString(CultureInfo.InvariantCulture);
                    break;

                case Accidental.Flat:
                    s = ((int)this.NoteValue.KeyNotation - 0.5).ToString(CultureInfo.InvariantCulture);
                    break;

                default:
                    s = "0";
                    break;
            }

            return s;
        }

        public OctaveSign ToPitchOffsetEnum()
        {
            OctaveSign offsetSign;

            switch (this.PitchOffset)
            {
                case Octave.Line1:
                    offsetSign = OctaveSign.M;
                    break;
                case Octave.Small:
                    offsetSign = OctaveSign.L;
                    break;
                case Octave.Great:
                    offsetSign = OctaveSign.LL;
                    break;
                case Octave.Contra:
                    offsetSign = OctaveSign.LLL;
                    break;
                case Octave.Line2:
                    offsetSign = OctaveSign.H;
                    break;
                case Octave.Line3:
                    offsetSign = OctaveSign.HH;
                    break;
                case Octave.Line4:
                    offsetSign = OctaveSign.HHH;
                    break;
                default:
                    offsetSign = OctaveSign.M;
                    break;
            }

            return offsetSign;
        }

        private Key ParseNoteKey(String noteValueString)
        {
            if (MusicUtility.NumberToPitchOffset.ContainsKey(noteValueString))
            {
                Key k = new Key();
                if (noteValueString.Length == 1)
                {
                    // A one-character key is read as a plain digit, so "5" gives Notation 5,
                    // Natural; if the lookup passes but the text is not a number, Convert.ToInt32
                    // throws FormatException.
                    k.KeyNotation = (Notation)Convert.ToInt32(noteValueString);
                    k.Accidental = Accidental.Natural;
                }
                else
                {
                    // Any longer key is read as a half step above its first digit: "4.5" gives
                    // Notation 4 with Sharp, and the "3.5" written for a flat 4 reads back as a
                    // sharp 3.
                    k.KeyNotation = (Notation)Convert.ToInt32(noteValueString.Substring(0, 1));
                    k.Accidental = Accidental.Sharp;
                }

                return k;
            }
            else
            {
                // Text missing from NumberToPitchOffset leaves NoteValue null, which later makes
                // ToNoteValueString throw on NoteValue.Accidental.
                return null;
            }
        }

        private Octave ParseNoteOctave(String noteOctaveString)
        {
            Octave noteOctave;

            // L marks lower octaves and H higher ones, so "HH" gives Line3 and ToPitchOffsetEnum
            // turns Line3 back into HH; matching is case-sensitive and unknown text falls to
            // Line1, the M octave.
            switch (noteOctaveString)
            {
                case "LLL":
                    noteOctave = Octave.Contra;
                    break;
                case "LL":
                    noteOctave = Octave.Great;
                    break;
                case "L":
                    noteOctave = Octave.Small;
                    break;
                case "M":
                    noteOctave = Octave.Line1;
                    break;
                case "H":
                    noteOctave = Octave.Line2;
                    break;
                case "HH":
                    noteOctave = Octave.Line3;
                    break;
                case "HHH":
                    noteOctave = Octave.Line4;
                    break;
                default:
                    noteOctave = Octave.Line1;
                    break;
            }

            return noteOctave;
        }
    }
}
