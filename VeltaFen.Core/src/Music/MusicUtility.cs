/*
 * Static helpers for a singing-score pipeline. They load JSON lookup tables from embedded
 * resources, check score lines, and convert between note durations, seconds, F0 frequencies and
 * pitch numbers. They also turn a quantified score into a phone list and then into per-character
 * timing records. GeneratePhoneList and GenerateScoreCharacterList share that phone list: the
 * second reads it in order, three entries per lyric note, so the list must line up with the
 * score's lyric notes. The Chinese dictionary instance is shared by every lyric helper.
 */
using System.Collections.Generic;
using VeltaFen.Core.Text;
using System.Linq;

namespace VeltaFen.Core.Music {
    using Newtonsoft.Json;
    using VeltaFen.Core.Music.Schema;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;

    public class MusicUtility {
        /// <summary>
        /// Frames per second. 200 × SecondsPerFrame (0.005) = 1, and CalcuTime relies on this to
        /// snap times to whole frames.
        /// </summary>
        public const int Interval = 200;
        public static float SecondsPerMinute = 60;
        //以5ms作为一个帧单位
        public static float SecondsPerFrame = 0.005f;
        /// <summary>
        /// The same ASCII and full-width marks as Punctuation, as chars, so SplitLyric can pass
        /// them to string.Split.
        /// </summary>
        private static char[] DelimiterChars = { ',', '，', '?', '？', '.', '。', '!', '！' };

        /// <summary>
        /// Frequencies below this are treated as unvoiced, and F0ToPitch returns 0 for them.
        /// </summary>
        private const float MinLegalF0 = 4.0f;
        private const int MiddelAPitch = 69;
        /// <summary>
        /// Together with HalfStepLogF0 this anchors F0ToPitch. For f0 = 440, ln 440 ≈ 6.0868 gives
        /// pitch 69; for 880 the log difference is about 0.693 = 12 steps, giving 81.
        /// </summary>
        private const float MiddleALogF0 = 6.0868f;
        private const double HalfStepLogF0 = 5.776226E-2;
        /// <summary>
        /// SplitLyric hands any piece longer than this to DivideLyric, which cuts it into chunks of
        /// at most this many characters.
        /// </summary>
        private const int MaxWordCount = 80;//每页支持numberWords+标点的最大字数量

        public const short MaxByteValue = 255;
        /// <summary>
        /// Passed as the length of the single note feature built by CreateSilenceFeature.
        /// </summary>
        public const float DefaultSilLength = 0.21f;

        public static readonly List<string> Punctuation = new List<string> { ",", "，", "?", "？", ".", "。", "!", "！" };

        /// <summary>
        /// "-" 左音表示标记
        /// </summary>
        public static readonly string PortamentoFlag = "-";

        /// <summary>
        /// Each table is read and parsed while the class initializes, because .Value is taken at
        /// once. A missing or unreadable resource makes the first use of MusicUtility fail with a
        /// type-initialization error. GenerateScoreCharacterList looks up the header's BasePitch
        /// here to get the base F0.
        /// </summary>
        public static readonly Dictionary<string, float> NameToPitch = new Lazy<Dictionary<string, float>>(() => JsonConvert.DeserializeObject<Dictionary<string, float>>(GetResStringByName("VeltaFen.Core.Music.Res.NameToPitch.json"))).Value;
        public static readonly Dictionary<string, int> OctaveSignToPitchOffset = new Lazy<Dictionary<string, int>>(() => JsonConvert.DeserializeObject<Dictionary<string, int>>(GetResStringByName("VeltaFen.Core.Music.Res.OctaveSignToPitchOffset.json"))).Value;
        public static readonly Dictionary<string, int> NumberToPitchOffset = new Lazy<Dictionary<string, int>>(() => JsonConvert.DeserializeObject<Dictionary<string, int>>(GetResStringByName("VeltaFen.Core.Music.Res.NumberToPitchOffset.json"))).Value;
        public static readonly Dictionary<string, float> InitialsDict = new Lazy<Dictionary<string, float>>(() => JsonConvert.DeserializeObject<Dictionary<string, float>>(GetResStringByName("VeltaFen.Core.Music.Res.InitialsDict.json"))).Value;
        public static readonly Dictionary<string, int> PianoKeyIndexTable = new Lazy<Dictionary<string, int>>(() => JsonConvert.DeserializeObject<Dictionary<string, int>>(GetResStringByName("VeltaFen.Core.Music.Res.PianoKeyIndexTable.json"))).Value;
        /// <summary>
        /// Relies on OctaveSignToPitchOffset being initialized first, since static fields
        /// initialize in textual order. Integer division gives whole octaves: a largest offset of
        /// 24 gives 2, and 30 also gives 2.
        /// </summary>
        public static readonly int MaxOctaceIndexOffset = OctaveSignToPitchOffset.Values.Max() / 12;
        public static readonly Dictionary<string, string> PortamentoInitial = new Dictionary<string, string> { { "i$", "yi" }, { "u$", "wu" }, { "v$", "yv" } };
        public static readonly Dictionary<string, string> PortamentoVowel = new Dictionary<string, string> { { "^e", "ge" }, { "^a", "ga" }, { "^v", "yv" }, { "^o", "go" }, { "^i_", "yi" }, { "^ib_", "r" }, { "^u_", "wu" }, { "^if_", "z" } };
        /// <summary>
        /// Shared by GeneratePhoneList, GetLyricPronunciation and IsLegalWords to turn Chinese text
        /// into a sequence of character/pinyin entries.
        /// </summary>
        private static global::CNDictionary.Core.CNDictionary _cNDictionary = new global::CNDictionary.Core.CNDictionary();

        /// <summary>
        /// 每一个分谱号的检查
        /// </summary>
        public static bool CheckScore(string[] lineInfo, int lineCount) {
            // Six fields make a header line: the literal "header", three integers, and a fifth
            // field of at most three characters; the sixth field is not checked. Three or four
            // fields make a note line whose first two fields must be keys of NumberToPitchOffset
            // and OctaveSignToPitchOffset. Any other field count fails.
            bool isError = false;
            switch (lineInfo.Length) {
                case 6:
                    if (!lineInfo[0].Equals("header") ||
                        !isDigit(lineInfo[1]) ||
                        !isDigit(lineInfo[2]) ||
                        !isDigit(lineInfo[3]) ||
                        lineInfo[4].Length > 3) {
                        isError = true;
                    }

                    break;
                case 4:
                case 3:
                    if (!NumberToPitchOffset.ContainsKey(lineInfo[0]) || !OctaveSignToPitchOffset.ContainsKey(lineInfo[1])) {
                        isError = true;
                    }

                    break;
                default:
                    isError = true;
                    break;
            }
            if (isError) {
                string.Format("ERROR : score line {0} [{1}] is error in the socre file!", lineCount, string.Join("\t", lineInfo));
                return false;
            }
            return true;
        }

        /// <summary>
        /// A non-positive duration yields null, so callers must check. Otherwise it builds a rest
        /// in the Great octave with lyric "sp", which GeneratePhoneList skips because it is a rest.
        /// </summary>
        public static QuantifiedNote CreateSPNote(float noteDuration) {
            if (noteDuration <= 0)
                return null;
            return new QuantifiedNote(new Key() { Accidental = Accidental.Natural, Octave = Octave.Great, KeyNotation = Notation.Rest }, noteDuration) {
                Lyric = "sp"
            };
        }

        /// <summary>
        /// Builds a syllable with one note feature (third argument 0, fourth null) and a single
        /// "sil" phone feature.
        /// </summary>
        public static SyllableFeature CreateSilenceFeature(float startTimeInSec) {
            var nf = new NoteFeature(startTimeInSec, DefaultSilLength, 0, null);
            SyllableFeature sf = new SyllableFeature {
                NoteFeatures = { nf }
            };
            sf.PhoneFeatures.Add(new PhoneFeature("sil", 1));

            return sf;
        }

        /// <summary>
        /// Trailing whitespace is trimmed before the last character is tested, so "你好， " is true,
        /// while an all-space string is false.
        /// </summary>
        public static bool IsEndByPunctuation(string text) {
            if (string.IsNullOrEmpty(text))
                return false;
            text = text.Trim();
            if (string.IsNullOrEmpty(text))
                return false;
            string ending = text.Substring(text.Length - 1);
            if (Punctuation.Contains(ending)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A negative noteIndex marks a rest and gives 0. Otherwise the result is baseF0 ×
        /// 2^((noteIndex + octave offset)/12), rounded to 7 decimals. With baseF0 220, noteIndex 2
        /// and offset 12, that is 220 × 2^(14/12) ≈ 493.88. An unknown octave sign also returns 0,
        /// which is indistinguishable from a rest.
        /// </summary>
        public static float GetF0(float baseF0, int noteIndex, string octaveSign ,int lineCount) {
            float f0;
            if (noteIndex >= 0)
            {
                if (OctaveSignToPitchOffset.ContainsKey(octaveSign))
                {
                    f0 = Convert.ToSingle(Math.Round(baseF0 * Math.Pow(2.0, (noteIndex + OctaveSignToPitchOffset[octaveSign]) / 12f), 7));
                }
                else {
                    string.Format("the {0} line : the pitch is wrong!", lineCount);
                    return 0;
                }


            }
            else
            {
                f0 = 0f;
            }

            return f0;
        }

        /// <summary>
        /// Maps a frequency to a MIDI-style pitch number around 69 from the natural log, with one
        /// step per HalfStepLogF0; values under MinLegalF0 count as unvoiced and give 0.
        /// </summary>
        public static int F0ToPitch(float f0) {
            if (f0 < MinLegalF0)
                return 0;
            var logf0 = Math.Log(f0);
            return MiddelAPitch + (int)Math.Round((logf0 - MiddleALogF0) / HalfStepLogF0);
        }

        

        /// <summary>
        /// duration/measure gives beats, and 60/tempo gives seconds per beat. Duration 2, measure
        /// 4, tempo 120 gives 0.5 × 0.5 = 0.25 s. A tempo of 0 yields infinity rather than an
        /// exception.
        /// </summary>
        public static float ConvertDurationToTime(float noteDuration, int measure, float tempo) {
            return noteDuration /measure* (SecondsPerMinute / tempo);
        }

        /// <summary>
        /// The exact inverse of ConvertDurationToTime: 0.25 s at tempo 120 and measure 4 gives 0.25
        /// × 2 × 4 = 2.
        /// </summary>
        public static float ConvertTimeToDuration(float noteTimeInSec, int measure, float tempo) {
            return noteTimeInSec * tempo/SecondsPerMinute *measure;
        }


        /// <summary>
        /// Accepts anything int.TryParse accepts, including a leading sign and surrounding
        /// whitespace, so "-3" counts as a digit field.
        /// </summary>
        private static bool isDigit(string inputString) {
            int num;
            return int.TryParse(inputString, out num);
        }

        /// <summary>
        /// Reads the whole named resource from this assembly. An unknown name gives a null stream,
        /// and the StreamReader constructor then throws.
        /// </summary>
        private static string GetResStringByName(string fileName) {
            using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName))) {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Translates the whole lyric once, then walks the notes in step with the pinyin entries,
        /// skipping rests and notes without lyrics. Running out of lyric notes before pinyin
        /// entries makes the indexer throw.
        /// </summary>
        public static List<string> GeneratePhoneList(QuantifiedScore score) {
            List<string> phoneList = new List<string>();
            var pinyinSeq = _cNDictionary.Translate(score.ToLyric());

            var qns = score.Notes;
            int index = 0;

            foreach (var pinyin in pinyinSeq) {
                while (qns[index].NoteType == NoteType.Rest || string.IsNullOrEmpty(qns[index].Lyric))
                    index++;
                // A note's own Pinyin overrides the dictionary reading, but only when its lyric
                // starts with the same character as the current pinyin entry.
                if (qns[index].Lyric.First() == pinyin.Character.First() && (!String.IsNullOrEmpty(qns[index].Pinyin))) {
                    foreach (var phone in qns[index].Pinyin.ConvertPinyinWithoutToneToSyllable().PhoneSeq) {
                        phoneList.Add(phone.Data);
                    }
                    ++index;
                    continue;
                }
                foreach (var phone in pinyin.PinYin.ConvertPinyinWithoutToneToSyllable().PhoneSeq) {
                    phoneList.Add(phone.Data);
                }
                // The index advances in both branches, so each pinyin entry consumes exactly one
                // lyric note.
                ++index;
            }

            return phoneList;
        }

        /// <summary>
        /// Empty pieces between adjacent delimiters are dropped. A 170-character piece becomes
        /// pieces of 80, 80 and 10.
        /// </summary>
        public static List<string> SplitLyric(string lyric) {
            string[] words = lyric.Split(DelimiterChars);
            List<string> legalLyrics = new List<string>();

            foreach (var word in words) {
                if (word.Length > MaxWordCount) {
                    legalLyrics.AddRange(DivideLyric(word));
                    continue;
                }
                if (!string.IsNullOrEmpty(word))
                    legalLyrics.Add(word);
            }
            return legalLyrics;
        }

        /// <summary>
        /// Counts UTF-16 chars, not words. Each full chunk is flushed at MaxWordCount, and any
        /// remainder becomes the last piece.
        /// </summary>
        private static List<string> DivideLyric(string lyric) {
            List<string> lyricCollection = new List<string>();
            StringBuilder wordsBuilder = new StringBuilder();
            int count = 0;
            for (int i = 0; i < lyric.Length; i++) {
                wordsBuilder.Append(lyric[i]);
                count++;
                if (count >= MaxWordCount) {
                    lyricCollection.Add(wordsBuilder.ToString());
                    count = 0;
                    wordsBuilder.Clear();
                }
            }
            if (wordsBuilder.Length > 0) {
                lyricCollection.Add(wordsBuilder.ToString());
            }
            return lyricCollection;
        }



        /// <summary>
        /// Returns only the first entry's pinyin, or an empty string when translation gives null or
        /// nothing.
        /// </summary>
        public static string GetLyricPronunciation(string lyric) {
            string pronounce = string.Empty;
            var pinyinSeq = _cNDictionary.Translate(lyric);
            if (pinyinSeq != null && pinyinSeq.Count > 0) {
                pronounce = pinyinSeq[0].PinYin;
            }
            return pronounce;
        }

        /// <summary>
        /// After removing "-" and punctuation, the text is legal only if the dictionary returns
        /// exactly one entry per remaining character. Empty text is false, because at least one
        /// entry is required.
        /// </summary>
        public static bool IsLegalWords(string text) {
            //需要将虚拟音节连字符去除
            text = text.Replace(PortamentoFlag, "");

            foreach (var p in Punctuation) {
                text = text.Replace(p, "");
            }
            var pronunciationSeq=_cNDictionary.Translate(text);
            if (pronunciationSeq != null && pronunciationSeq.Count > 0 && pronunciationSeq.Count == text.Length) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a leading 2-second "sil" character, then walks every note. A lyric note starts a
        /// new character. A lyric-less pitched note extends the previous character with another F0
        /// point, as a slur. A rest either lengthens a preceding silence or starts a new "sil"
        /// character with F0 0.
        /// </summary>
        public static List<ScoreCharacter> GenerateScoreCharacterList(QuantifiedScore score, List<string> phoneList) {
            
            var leadingSilenceTime = "2";
            var scoreCharacterList = new List<ScoreCharacter>();

            var scoreCharacter = new ScoreCharacter();
            scoreCharacter.PhoneSeq.Add("sil");
            scoreCharacter.Time = Convert.ToSingle(leadingSilenceTime);
            scoreCharacterList.Add(scoreCharacter);

            int lineCount = 1;
            int index = 0;
            float beatTime = SecondsPerMinute / score.Header.Tempo;
            // BasePitch must be a key of NameToPitch, or this throws.
            float baseF0 = NameToPitch[score.Header.BasePitch];
            float accBeats = 0;

            int noteIndex = 0;
            string octaveSign = string.Empty;
            float beats = 0;
            float f0 = 0;
            var tonePhone = string.Empty;

            foreach (var note in score.Notes) {

                if (!string.IsNullOrEmpty(note.Lyric) && note.NoteType != NoteType.Rest) {
                    // An unknown note value string throws KeyNotFoundException here.
                    noteIndex = NumberToPitchOffset[note.ToNoteValueString()];
                    octaveSign = note.ToOctaveSignEnum().ToString();
                    // Beats are the note duration divided by the header's measure, and accBeats
                    // keeps the running total used as each character's end position.
                    beats = note.NoteDuration / score.Header.Measure;
                    accBeats += beats;

                    scoreCharacter = new ScoreCharacter();
                    scoreCharacter.Beats = beats;
                    scoreCharacter.BeatTime = beatTime;
                    scoreCharacter.AccBeats = accBeats;

                    // Three phones are consumed per lyric note. The first is attached to the end
                    // of the previous character (possibly the leading silence), and the next two
                    // become this character's phones.
                    tonePhone = phoneList[index++];
                    scoreCharacter.PhoneSeq.Add(phoneList[index++]);
                    scoreCharacter.PhoneSeq.Add(phoneList[index++]);

                    if (scoreCharacterList.Count != 0)
                        scoreCharacterList.Last().PhoneSeq.Add(tonePhone);

                    // lineCount counts notes from 1 and is passed to GetF0 only for its message.
                    f0 = GetF0(baseF0, noteIndex, octaveSign, lineCount);
                    scoreCharacter.F0List.Add(f0);
                    scoreCharacter.F0Beats.Add(beats);


                    scoreCharacterList.Add(scoreCharacter);
                } else {
                    noteIndex = NumberToPitchOffset[note.ToNoteValueString()];
                    octaveSign = note.ToOctaveSignEnum().ToString();
                    beats = note.NoteDuration / score.Header.Measure;
                    accBeats += beats;
                    scoreCharacter = scoreCharacterList.Last();
                    // A preceding silence, whether the leading one or one created by a rest,
                    // absorbs this note's beats without adding an F0 point.
                    if (IsSilence(scoreCharacter.PhoneSeq[0])) {
                        scoreCharacter.Beats += beats;
                        scoreCharacter.AccBeats = accBeats;

                        scoreCharacter.F0Beats.Add(beats);
                    } else if (noteIndex < 0) {
                        scoreCharacter = new ScoreCharacter();
                        scoreCharacter.Beats = beats;
                        scoreCharacter.AccBeats = accBeats;
                        scoreCharacter.PhoneSeq.Add("sil");

                        scoreCharacter.F0List.Add(0);
                        scoreCharacter.F0Beats.Add(beats);

                        scoreCharacter.BeatTime = beatTime;

                        scoreCharacterList.Add(scoreCharacter);
                    } else {
                        // A pitched note with no lyric is sung on the previous character, adding
                        // one F0 value and its beat span.
                        scoreCharacter.Beats += beats;
                        scoreCharacter.AccBeats = accBeats;
                        f0 = GetF0(baseF0, noteIndex, octaveSign, lineCount);
                        scoreCharacter.F0List.Add(f0);
                        scoreCharacter.F0Beats.Add(beats);
                    }
                }
                lineCount++;
            }

            return scoreCharacterList;
        }

        /// <summary>
        /// Rounds the start and end positions to whole frames separately and returns the difference
        /// in seconds. accBeats 2, 0.5 s per beat, beats 1 gives 200 − 100 = 100 frames = 0.5 s.
        /// Because consecutive differences telescope, the per-note times sum to the rounded total
        /// with no drift. Math.Round uses round-half-to-even here.
        /// </summary>
        public static float CalcuTime(float accBeats, float secondsPerBeat, float beats) {
            return Convert.ToSingle(Math.Round(
                       (Math.Round(accBeats * secondsPerBeat * Interval)
                        - Math.Round((accBeats - beats) * secondsPerBeat * Interval))
                       * SecondsPerFrame, 6));
        }

        /// <summary>
        /// A bare file name has an empty directory part, so nothing is created.
        /// </summary>
        public static void EnsureFolderExistForFile(string filePath) {
            EnsureFolderExist(Path.GetDirectoryName(filePath));
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        public static void EnsureFolderExist(string dirPath) {
            if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath)) {
                Directory.CreateDirectory(dirPath);
            }
        }

        /// <summary>
        /// Any phone without "_" that is not silence counts as an initial, and a null phone throws.
        /// </summary>
        public static bool IsInitial(string phone) {
            if (!phone.Contains("_") && !IsSilence(phone)) {
                return true;
            }
            return false;
        }

        public static bool IsSilence(string phone) {
            // The comparison is case-insensitive, so "SIL" and "Sil" also count as silence.
            if (phone.ToLowerInvariant() == "sil") {
                return true;
            }
            return false;
        }
    }
}
