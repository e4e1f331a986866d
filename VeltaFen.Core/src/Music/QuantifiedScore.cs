/*
 * Holds a parsed score: a ScoreHeader, its QuantifiedNote lines, and the Syllables derived from
 * those notes. The string constructor parses the header and the notes from the same text. Each
 * note's absolute piano key index is computed from the header's base pitch. Syllables stays empty
 * until BuildSyllableList is called, and ToLyric and ToPortamentoLyric read the notes back into
 * lyric text.
 */
using VeltaFen.Core.Music.Schema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VeltaFen.Core.Music
{
    public class QuantifiedScore
    {
        public QuantifiedScore(ScoreHeader header)
        {
            Header = header;
            Notes = new List<QuantifiedNote>();
            Syllables = new List<QuantifiedSyllable>();
        }

        /// <summary>
        /// Notes is null when any note line fails validation or parsing throws, which is why the
        /// lyric and syllable methods check for null.
        /// </summary>
        public QuantifiedScore(string score)
        {
            Header = new ScoreHeader(score);
            Notes = ParseQuantifiedNotes(score);
            Syllables = new List<QuantifiedSyllable>();
        }

        public ScoreHeader Header { get; set; }

        public List<QuantifiedNote> Notes { get; set; }

        public List<QuantifiedSyllable> Syllables { get; private set; }

        /// <summary>
        /// Lyrics are joined with no separator, and rests are skipped even if they carry a lyric.
        /// </summary>
        public string ToLyric()
        {
            var lyric = new StringBuilder();

            if (Notes != null && Notes.Count > 0)
            {
                foreach (var item in Notes)
                {
                    if (!string.IsNullOrEmpty(item.Lyric) && item.NoteType != NoteType.Rest)
                    {
                        lyric.Append(item.Lyric);
                    }
                }
            }

            return lyric.ToString().Trim();
        }

        /// <summary>
        /// A non-rest note without a lyric repeats the last lyric seen, and rests neither append
        /// text nor reset it. For "a", no lyric, rest, no lyric, the result is "aaa". Lyricless
        /// notes before the first lyric add nothing.
        /// </summary>
        public string ToPortamentoLyric()
        {
            var lyric = new StringBuilder();

            if (Notes != null && Notes.Count > 0)
            {
                var prevNoteLyric = string.Empty;

                foreach (var item in Notes)
                {
                    if (!string.IsNullOrEmpty(item.Lyric) && item.NoteType != NoteType.Rest)
                    {
                        lyric.Append(item.Lyric);
                        prevNoteLyric = item.Lyric;
                    }
                    else if(item.NoteType != NoteType.Rest)
                    {
                        lyric.Append(prevNoteLyric);
                    }
                }
            }

            return lyric.ToString().Trim();
        }

        /// <summary>
        /// One bad line discards the whole list. A line that fails CheckScore returns null, and any
        /// exception during parsing or table lookup also yields null. Blank lines and lines whose
        /// first field is "header" are skipped.
        /// </summary>
        private List<QuantifiedNote> ParseQuantifiedNotes(string score)
        {
            try
            {
                var quantifiedNotes = new List<QuantifiedNote>();

                using (var reader = new StringReader(score))
                {
                    var line = string.Empty;

                    while ((line = reader.ReadLine()) != null)
                    {
                        var noteInfo = line.Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (noteInfo.Length > 0 && (!noteInfo[0].Equals("header")))
                        {
                            if (!MusicUtility.CheckScore(noteInfo, noteInfo.Length))
                            {
                                return null;
                            }
                            else
                            {
                                var quantifiedNote = new QuantifiedNote(line);

                                // Absolute key index is the base pitch's index plus the note's
                                // offset plus the octave sign's offset; any failure in these
                                // lookups ends in the catch below.
                                quantifiedNote.PianoKeyIndex = MusicUtility.PianoKeyIndexTable[Header.BasePitch] + MusicUtility.NumberToPitchOffset[noteInfo[0]] + MusicUtility.OctaveSignToPitchOffset[noteInfo[1]];
                                // The score's own note lines are the origin list that PredictBreath's
                                // indexes point into.
                                quantifiedNote.IndexInOriginNoteList = quantifiedNotes.Count;

                                quantifiedNotes.Add(quantifiedNote);
                            }
                        }
                    }
                }

                return quantifiedNotes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Groups each note with the following non-rest notes that have no lyric; Syllables is
        /// rebuilt on each call.
        /// </summary>
        public void BuildSyllableList()
        {
            Syllables.Clear();
            // build syllable list
            if ((Notes?.Count ?? 0) > 0)
            {
                for (int index = 0; index < Notes.Count; index++)
                {
                    // Any note can start a syllable, including a rest or a lyricless first note,
                    // because only the following notes are tested. For "la", lyricless, rest,
                    // lyricless, the result is [la, lyricless] and [rest, lyricless], since a rest
                    // can begin a syllable that absorbs the next lyricless note.
                    var syllable = new QuantifiedSyllable();

                    // add first note
                    syllable.Notes.Add(Notes[index]);

                    // check is extension if yes add extension note
                    while ((index + 1 < Notes.Count) && Notes[index + 1].NoteType != NoteType.Rest && string.IsNullOrEmpty(Notes[index + 1].Lyric))
                    {
                        // The pre-increment moves the outer index past each absorbed note, so
                        // every note lands in exactly one syllable.
                        syllable.Notes.Add(Notes[++index]);
                    }

                    Syllables.Add(syllable);
                }
            }
        }
    }
}
