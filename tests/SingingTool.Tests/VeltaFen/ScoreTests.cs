/*
 * Tests the VeltaFen.Core music pipeline: parsing a tab-separated numbered score into notes and
 * score items, writing note values regardless of culture, turning the lyric into pinyin phones and
 * per-character F0, predicting breaths, splitting a long score template into clips, and turning
 * duration results into phone start times and an F0 sequence. Several tests parse the shared Score
 * string, and FloatTolerance lets float arrays match within a margin.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VeltaFen.Core.Music;
using VeltaFen.Core.Music.Schema;
using VeltaFen.Core.Text;
using Xunit;

namespace SingingTool.Tests.VeltaFen
{
    public class ScoreTests
    {
        // Tempo 120, 4 units to a beat, base pitch C: 我 (1), 爱 (5), a rest, 你 (sharp 4, high).
        private const string Score = "header\t120\t4\t4\tC\t4\n1\tM\t4\t我\n5\tM\t4\t爱\n0\tM\t4\n4.5\tH\t2\t你\n";

        [Fact]
        public void NumberedScoreParsesIntoNotesWithPitchAndDuration()
        {
            var score = new QuantifiedScore(Score);
            // Base pitch C in octave 4 gives key 37 for 1; 5 is seven semitones up at 44; the rest
            // gets 36; sharp 4 one octave up is 37 + 12 + 6 = 55.
            Assert.Equal(new[] { 37, 44, 36, 55 }, score.Notes.Select(n => n.PianoKeyIndex));
            Assert.Equal(NoteType.Rest, score.Notes[2].NoteType);
            Assert.Equal(2f, score.Notes[3].NoteDuration);
            Assert.Equal("我爱你", score.ToLyric());

            var items = new MusicScore(Score).ScoreItemList;
            Assert.Equal(4, items.Count);
            Assert.Equal("4.5", items[3].ToNoteValueString());
            Assert.Equal(OctaveSign.H, items[3].ToPitchOffsetEnum());
            Assert.Equal(2f, items[3].Beats);
            Assert.Equal("你", items[3].Lyric);
            Assert.Equal(Notation.Rest, items[2].NoteValue.KeyNotation);
        }

        [Fact]
        public void HalfStepKeysIgnoreTheCurrentCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German formatting writes decimals with a comma, so "4,5" would appear if the
                // note strings used the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("4.5", new QuantifiedNote(Notation.F, Octave.Line1, Accidental.Sharp, 4).ToNoteValueString());
                Assert.Equal("4.5", new ScoreItem("4.5", "M", 1).ToNoteValueString());
            }
            finally
            {
                // Restored even when an assertion fails, so later tests see the original culture.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LyricGivesPinyinPhonesAndCharacters()
        {
            var score = new QuantifiedScore(Score);
            var phones = MusicUtility.GeneratePhoneList(score);
            // Each syllable becomes three phones; 爱 has no initial and starts with gs, while the
            // rest adds no phones.
            Assert.Equal("w o_ o_ gs a_ i_ n i_ i_", string.Join(" ", phones));
            Assert.All(phones, p => Assert.Contains(p, PhoneSetManager.GetPhoneSet("fastspeech").Keys));

            var characters = MusicUtility.GenerateScoreCharacterList(score, phones);
            // Characters that follow silence (the start, the rest) get a leading sil phone.
            Assert.Equal(new[] { "sil w", "o_ o_ gs", "a_ i_", "sil n", "i_ i_" }, characters.Select(c => string.Join(" ", c.PhoneSeq)));
            // The first character is skipped; the rest start at C4 (261.63 Hz), G4 (392 Hz), 0 Hz
            // for the silence before 你, and F#5 (740 Hz).
            Assert.Equal(new[] { 261.63f, 392f, 0f, 740f }, characters.Skip(1).Select(c => c.F0List[0]).ToArray(), new FloatTolerance(0.1f));
        }

        [Fact]
        public void PinyinSplitsIntoThreePhonesAndUnknownCharactersAreNotWords()
        {
            var cases = new Dictionary<string, string>
            {
                ["zhang"] = "zh a_ ng_", ["jiang"] = "j i_ ang_", ["ma"] = "m a_ a_", ["ju"] = "j v_ v_",
                ["yuan"] = "y v_ an_", ["shi"] = "sh ib_ ib_", ["si"] = "s if_ if_", ["er"] = "gs er_ er_",
            };
            foreach (var c in cases)
            {
                // A single-vowel final is doubled to fill three phones, as in "ma" to "m a_ a_";
                // y, er and the vowels after zh/ch/sh and z/c/s use their own symbols.
                Assert.Equal(c.Value, string.Join(" ", c.Key.ConvertPinyinWithoutToneToSyllable().PhoneSeq.Select(p => p.Data)));
            }
            Assert.True(MusicUtility.IsLegalWords("我爱你，中-国"));
            Assert.False(MusicUtility.IsLegalWords("我爱you"));
            Assert.Equal("zhong", MusicUtility.GetLyricPronunciation("中国"));
        }

        [Fact]
        public void LongPhraseGetsBreathsAfterPunctuationAndLongNotes()
        {
            // Tempo 60: eight half-second notes (a comma after the third), a two-second note, three more.
            var lines = "一二三四五六七八九十百千".Select((c, i) => $"1\tM\t{(i == 8 ? 8 : 2)}\t{c}{(i == 2 ? "，" : "")}");
            var score = new QuantifiedScore("header\t60\t4\t4\tC\t4\n" + string.Join("\n", lines));
            // Each index is the note after a breath: 3 follows the comma on the third note, 9
            // follows the two-second ninth note.
            Assert.Equal(new[] { 3, 9 }, score.PredictBreath(0.1f, 0.1f));
            // A second call on the same score finds the same breaths.
            Assert.Equal(new[] { 3, 9 }, score.PredictBreath(0.1f, 0.1f));
        }

        [Fact]
        public void LongTemplateSplitsIntoClipsWithMargins()
        {
            var template = new ScoreTemplate();
            template.Fragments.Add(Fragment(0, 30, 0));
            template.Fragments.Add(Fragment(32, 2, 1.5f));

            var clips = template.Split();
            // The 30-second fragment exceeds 20 seconds, so it becomes two clips overlapping on
            // syllables 17 and 18, which the margins count; the second fragment is its own clip
            // with no margins.
            Assert.Equal(new[] { (0, 2), (2, 1), (0, 0) }, clips.Select(c => (c.Header.LeftMarginSylNum, c.Header.RightMarginSylNum)));
            Assert.All(clips, c => Assert.True(c.DurationInSec <= 20));
            Assert.Equal(Lyric.Substring(0, 19), clips[0].ToLyric());
            Assert.Equal(Lyric.Substring(17, 13), clips[1].ToLyric());
            // The second fragment's removed silence stays with the clip made from it.
            Assert.Equal(1.5f, clips[2].Header.RemovedSilenceTimeInSec);

            // The removed silence of a long first fragment stays with its own clips.
            template = new ScoreTemplate();
            template.Fragments.Add(Fragment(0, 30, 1.5f));
            template.Fragments.Add(Fragment(32, 2, 0));
            Assert.Equal(new[] { 1.5f, 0, 0 }, template.Split().Select(c => c.Header.RemovedSilenceTimeInSec));
        }

        private const string Lyric = "abcdefghijklmnopqrstuvwxyzABCDEFGH";

        // One-second syllables from startSec on, each with one note and one phone.
        private static FragmentFeature Fragment(int startSec, int count, float removedSilence)
        {
            var fragment = new FragmentFeature { RemovedSilenceTimeInSec = removedSilence };
            for (int i = startSec; i < startSec + count; i++)
            {
                var syllable = new SyllableFeature();
                // Syllable i starts at second i and sings letter i of Lyric, so a clip's lyric
                // shows which seconds it covers.
                syllable.NoteFeatures.Add(new NoteFeature(i, 1, 60, Lyric[i].ToString()));
                syllable.PhoneFeatures.Add(new PhoneFeature("a_", 26));
                fragment.Syllables.Add(syllable);
            }
            return fragment;
        }

        [Fact]
        public void DurationResultGivesPhoneStartsAndF0()
        {
            var result = new DurationResult();
            result.DurationItemList.Add(new DurationItem { StartTimeInSec = 0, F0List = new[] { 0f, 0f } });
            result.DurationItemList.Add(new DurationItem
            {
                RootWordItem = new RootWord { Syllable = "ma".ConvertPinyinWithoutToneToSyllable() },
                StartTimeInSec = 0.2f,
                DurationList = { 0.1f, 0.3f, 0.2f },
                F0List = new[] { 220f, 221f },
            });

            var phones = result.ToPhoneDuration().PhoneDurationItemList;
            Assert.Equal(new[] { "sil", "m", "a_", "a_" }, phones.Select(p => p.PhoneItem.Data));
            // Phones of the second item start at 0.2 and add up its durations: 0.2, 0.2 + 0.1 =
            // 0.3, 0.3 + 0.3 = 0.6; the first item gives one sil at 0.
            Assert.Equal(new[] { 0f, 0.2f, 0.3f, 0.6f }, phones.Select(p => p.StartTimeInSec).ToArray(), new FloatTolerance(1e-5f));
            // The F0 sequence joins each item's F0List in order.
            Assert.Equal(new[] { 0f, 0f, 220f, 221f }, result.ToF0Sequence().F0Value);
        }

        private class FloatTolerance : IEqualityComparer<float>
        {
            private readonly float tolerance;
            public FloatTolerance(float tolerance) => this.tolerance = tolerance;
            public bool Equals(float x, float y) => System.Math.Abs(x - y) <= tolerance;
            /// <summary>
            /// One shared hash sends every comparison to Equals, since values within the tolerance
            /// can have different exact hashes.
            /// </summary>
            public int GetHashCode(float obj) => 0;
        }
    }
}
