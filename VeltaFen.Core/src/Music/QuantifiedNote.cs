/*
 * Represents one note of a numbered-notation score as a Key (notation, octave, accidental) with a
 * float duration, an optional lyric and an absolute piano key index. A note can be built from
 * explicit pitch parts, from a tab-separated score line, or by mapping a piano key index back to a
 * key relative to a base pitch. The string parsers turn digit strings and octave signs such as
 * "LL" or "H" into Key values. ToNoteString and ToOctaveSignEnum write a Key back in the same
 * digit and octave-sign forms, so reading and writing share MusicUtility's tables.
 */
using VeltaFen.Core.Music.Schema;
using System;
using System.Globalization;
using System.Linq;

namespace VeltaFen.Core.Music
{
    public class QuantifiedNote : Note<float>, IPositionItem
    {
        /// <summary>
        /// No pitch is passed here, so Key is whatever the base constructor leaves.
        /// </summary>
        public QuantifiedNote(float duration)
            :base(duration)
        {
            NoteDuration = duration;
        }

        /// <summary>
        /// Accidental is forced to Natural, and the duration is handed only to the base
        /// constructor.
        /// </summary>
        public QuantifiedNote(Notation notation, Octave octave, float duration)
            : base(notation, octave, duration)
        {
            Key.KeyNotation = notation;
            Key.Octave = octave;
            Key.Accidental = Accidental.Natural;
        }

        public QuantifiedNote(Notation notation, Octave octave, Accidental accidental, float duration)
            : base(notation, octave, accidental, duration)
        {
            Key.KeyNotation = notation;
            Key.Octave = octave;
            Key.Accidental = accidental;
            NoteDuration = duration;
        }

        public QuantifiedNote(Key key , float duration)
            :base(key, duration)
        {
            Key = key;
            NoteDuration = duration;
        }

        /// <summary>
        /// Key comes from ParseNoteKey and is null when noteValueString is not a
        /// NumberToPitchOffset key.
        /// </summary>
        public QuantifiedNote(string noteValueString, string pitchOffset, float duration)
        {
            Key = ParseNoteKey(noteValueString, pitchOffset);
            NoteDuration = duration;
        }

        /// <summary>
        /// Expects tab-separated fields: note value, octave sign, duration and an optional lyric.
        /// The split drops empty fields, so an empty lyric column leaves three fields. Lines that
        /// are empty, start with "header" or fail MusicUtility.CheckScore leave Key, NoteDuration
        /// and Lyric at their defaults instead of throwing.
        /// </summary>
        public QuantifiedNote(string scoreLine)
        {
            var noteInfo = scoreLine.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if ((noteInfo.Length > 0) && (!noteInfo[0].Equals("header")) && (MusicUtility.CheckScore(noteInfo, noteInfo.Length)))
            {
                Key = ParseNoteKey(noteInfo[0], noteInfo[1]);
                // Convert.ToSingle(string) reads the duration using the current culture's number
                // format.
                NoteDuration = Convert.ToSingle(noteInfo[2]);
                
                // A lyric is read only when exactly four fields remain, so any fields past the
                // fourth mean no lyric at all.
                if (noteInfo.Length == 4)
                {
                    Lyric = noteInfo[3];
                }
            }
        }

        /// <summary>
        /// Recovers a Key from an absolute piano key index by measuring its distance from the base
        /// pitch's index in PianoKeyIndexTable. Lyric, duration and index are stored first so they
        /// survive a failure. If basePitch is not in the table, Key stays a fresh default Key.
        /// </summary>
        public QuantifiedNote(string basePitch, int keyIndex, float duration, string lyric)
        {
            try
            {
                Lyric = lyric;
                NoteDuration = duration;
                PianoKeyIndex = keyIndex;

                Key = new Key();

                // The table extremes bound the reachable range. An interval above the highest
                // octave-sign offset plus the highest note offset is clamped to B natural in
                // Line4, and one below the lowest octave-sign offset is clamped to C natural in
                // Contra.
                var maxOctaveSignPitchOffset = MusicUtility.OctaveSignToPitchOffset.Values.Max();
                var minOctaveSignPitchOffset = MusicUtility.OctaveSignToPitchOffset.Values.Min();
                var maxNumberPitchOffset = MusicUtility.NumberToPitchOffset.Values.Max();

                var totalMaxPitchOffset = maxOctaveSignPitchOffset + maxNumberPitchOffset;

                // if key index in dictionary
                if (MusicUtility.PianoKeyIndexTable.ContainsKey(basePitch))
                {
                    var basePitchKeyIndex = MusicUtility.PianoKeyIndexTable[basePitch];
                    var intervalFromBasePitch = keyIndex - basePitchKeyIndex;

                    if (intervalFromBasePitch > totalMaxPitchOffset)
                    {
                        Key.Octave = Octave.Line4;
                        Key.KeyNotation = Notation.B;
                        Key.Accidental = Accidental.Natural;
                    }
                    else if (intervalFromBasePitch < minOctaveSignPitchOffset)
                    {
                        Key.Octave = Octave.Contra;
                        Key.KeyNotation = Notation.C;
                        Key.Accidental = Accidental.Natural;
                    }
                    else
                    {
                        // Adding the largest octave-sign offset shifts the interval before it is
                        // split into an octave count and a position within 12.
                        // MaxOctaceIndexOffset then recentres the count so that 0 selects Line1.
                        // For example, a shifted value of 38 with MaxOctaceIndexOffset 3 gives
                        // octaveOffset 0 (Line1) and noteValue 2.
                        var octaveOffset = (intervalFromBasePitch + maxOctaveSignPitchOffset) / 12 - MusicUtility.MaxOctaceIndexOffset;
                        var noteValue = (intervalFromBasePitch + maxOctaveSignPitchOffset) % 12;

                        // Offsets outside -3..3 fall back to Line1.
                        switch (octaveOffset)
                        {
                            case -3:
                                Key.Octave = Octave.Contra;
                                break;

                            case -2:
                                Key.Octave = Octave.Great;
                                break;

                            case -1:
                                Key.Octave = Octave.Small;
                                break;

                            case 0:
                                Key.Octave = Octave.Line1;
                                break;

                            case 1:
                                Key.Octave = Octave.Line2;
                                break;

                            case 2:
                                Key.Octave = Octave.Line3;
                                break;

                            case 3:
                                Key.Octave = Octave.Line4;
                                break;

                            default:
                                Key.Octave = Octave.Line1;
                                break;
                        }

                        // Finds the notation string whose pitch offset equals noteValue. If none
                        // matches, First throws and the catch below handles it, leaving Key with
                        // its octave set but no notation.
                        var value = MusicUtility.NumberToPitchOffset.First(v => v.Value == noteValue);

                        // Single-character keys are naturals. Longer keys take their first
                        // character as the notation and are read as sharps, so "4.5" becomes 4
                        // sharp.
                        if (value.Key.Length == 1)
                        {
                            Key.KeyNotation = (Notation)Convert.ToInt32(value.Key);
                            Key.Accidental = Accidental.Natural;
                        }
                        else
                        {
                            Key.KeyNotation = (Notation)Convert.ToInt32(value.Key.Substring(0, 1));
                            Key.Accidental = Accidental.Sharp;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Restores the values stored before the try; Key keeps whatever was assigned
                // before the exception.
                Lyric = lyric;
                NoteDuration = duration;
                PianoKeyIndex = keyIndex;
            }
        }

        /// <summary>
        /// Public access to the protected ToNoteString override.
        /// </summary>
        public string ToNoteValueString()
        {
            return ToNoteString();
        }

        /// <summary>
        /// Inverse of ParseNoteOctave: each Octave maps to the matching sign, and unknown octaves
        /// fall back to M (Line1).
        /// </summary>
        public OctaveSign ToOctaveSignEnum()
        {
            OctaveSign ocaveSign;

            switch (Key.Octave)
            {
                case Octave.Line1:
                    ocaveSign = OctaveSign.M;
                    break;

                case Octave.Small:
                    ocaveSign = OctaveSign.L;
                    break;

                case Octave.Great:
                    ocaveSign = OctaveSign.LL;
                    break;

                case Octave.Contra:
                    ocaveSign = OctaveSign.LLL;
                    break;

                case Octave.Line2:
                    ocaveSign = OctaveSign.H;
                    break;

                case Octave.Line3:
                    ocaveSign = OctaveSign.HH;
                    break;

                case Octave.Line4:
                    ocaveSign = OctaveSign.HHH;
                    break;

                default:
                    ocaveSign =  OctaveSign.M;
                    break;
            }

            return ocaveSign;
        }

        /// <summary>
        /// Sharps and flats are written as half steps, so a sharp 4 becomes "4.5" and a flat 4
        /// "3.5", always with a point as in the NumberToPitchOffset keys.
        /// </summary>
        protected override string ToNoteString()
        {
            var value = string.Empty;

            switch (Key.Accidental)
            {
                case Accidental.Natural:
                    value = ((int)Key.KeyNotation).ToString();
                    break;

                case Accidental.Sharp:
                    value = ((int)Key.KeyNotation + 0.5).ToString(CultureInfo.InvariantCulture);
                    break;

                case Accidental.Flat:
                    value = ((int)Key.KeyNotation - 0.5).ToString(CultureInfo.InvariantCulture);
                    break;

                default:
                    // An unrecognised accidental produces "0", the same string as a rest.
                    value = "0";
                    break;
            }

            return value;
        }

        /// <summary>
        /// A rest is "0" in numbered notation, the NumberToPitchOffset key of a rest.
        /// </summary>
        protected override string ToRestNoteString()
        {
            return "0";
        }

        public string Lyric { get; set; }

        public string Pinyin { get; set; }

        public int IndexInOriginNoteList { get; set; }

        public int PianoKeyIndex { get; set; }

        /// <summary>
        /// Shared by the string constructors. It returns null for any value that is not among
        /// NumberToPitchOffset's keys, so callers get a null Key rather than an exception.
        /// Multi-character keys are always read as sharps of their first digit. If "3.5" is a key,
        /// the flat 4 that ToNoteString writes as "3.5" therefore parses back as 3 sharp.
        /// </summary>
        private Key ParseNoteKey(string noteValueString, string noteOctaveString)
        {
            if (MusicUtility.NumberToPitchOffset.ContainsKey(noteValueString))
            {
                var noteKey = new Key();

                if (noteValueString.Length == 1)
                {
                    noteKey.KeyNotation = (Notation)Convert.ToInt32(noteValueString);
                    noteKey.Accidental = Accidental.Natural;
                    noteKey.Octave = ParseNoteOctave(noteOctaveString);
                }
                else
                {
                    noteKey.KeyNotation = (Notation)Convert.ToInt32(noteValueString.Substring(0, 1));
                    noteKey.Accidental = Accidental.Sharp;
                    noteKey.Octave = ParseNoteOctave(noteOctaveString);
                }

                return noteKey;
            }

            return null;
        }

        /// <summary>
        /// Unknown or null signs default to Line1, the same fallback ToOctaveSignEnum uses.
        /// </summary>
        private Octave ParseNoteOctave(string noteOctaveString)
        {
            Octave octave;

            switch (noteOctaveString)
            {
                case "LLL":
                    octave = Octave.Contra;
                    break;

                case "LL":
                    octave = Octave.Great;
                    break;

                case "L":
                    octave = Octave.Small;
                    break;

                case "M":
                    octave = Octave.Line1;
                    break;

                case "H":
                    octave = Octave.Line2;
                    break;

                case "HH":
                    octave = Octave.Line3;
                    break;

                case "HHH":
                    octave = Octave.Line4;
                    break;

                default:
                    octave = Octave.Line1;
                    break;
            }

            return octave;
        }

        /// <summary>
        /// Recomputed on every read from the current Lyric through MusicUtility.IsEndByPunctuation.
        /// </summary>
        public bool ContainsPunctuation
        {
            get
            {
                return MusicUtility.IsEndByPunctuation(Lyric);
            }
            
        }
    }
}
