/*
 * Cuts a score template into clips of about 20 seconds at most. Split packs whole fragments into
 * clips in order. It starts a new clip when the limit would be passed or when a fragment carries
 * removed silence. A fragment too long on its own goes to SplitNoteFeatureGroup, which cuts it at
 * syllable boundaries with two-syllable overlaps and silence padding. Header margin counts record
 * how many syllables at each clip edge are shared context. ToLyric joins the sung lyrics back into
 * text.
 */
using VeltaFen.Core.Music.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VeltaFen.Core.Music
{
    public static class ScoreTemplateExtensions
    {
        /// <summary>
        /// The limit is checked against whole fragments in Split and against single syllables in
        /// SplitNoteFeatureGroup.
        /// </summary>
        private const float MaxScoreTimeInSec = 20;
        public static List<ScoreTemplate> Split(this ScoreTemplate scoreTemplate)
        {
            List<ScoreTemplate> list = new List<ScoreTemplate>();
            ScoreTemplate clip = new ScoreTemplate();
            // The first clip inherits the first fragment's removed silence. Later clips take it
            // only from a fragment that opens them.
            clip.Header.RemovedSilenceTimeInSec = scoreTemplate != null && scoreTemplate.Fragments != null && scoreTemplate.Fragments.Count > 0 ?
                scoreTemplate.Fragments.First().RemovedSilenceTimeInSec : 0;
            foreach (var item in scoreTemplate.Fragments)
            {
                // Removed silence before a fragment forces a clip boundary even when time remains
                // in the current clip.
                if (clip.DurationInSec + item.DurationInSec > MaxScoreTimeInSec || item.RemovedSilenceTimeInSec > 0)
                {
                    // This guard keeps an empty clip out of the output when the first fragment
                    // itself triggers a break.
                    if (clip.Fragments?.Count > 0)
                    {
                        // Each closed clip gets one right-margin syllable. The last clip of the
                        // whole list is reset to zero after the loop.
                        clip.Header.RightMarginSylNum = 1;
                        list.Add(clip);
                        clip = new ScoreTemplate();
                    }
                    if (item.DurationInSec > MaxScoreTimeInSec)
                    {
                        // The pieces go straight to the output and a fresh clip follows, so no
                        // ordinary fragment is packed together with part of an oversized one.
                        list.AddRange(SplitNoteFeatureGroup(item));
                        clip = new ScoreTemplate();
                    }
                    else
                    {
                        if (item.RemovedSilenceTimeInSec != 0)
                        {
                            clip.Header.RemovedSilenceTimeInSec = item.RemovedSilenceTimeInSec;
                        }
                        clip.Fragments.Add(item);
                    }
                }
                else
                {
                    clip.Fragments.Add(item);
                }
            }
            if (clip.Fragments?.Count > 0)
            {
                clip.Header.RightMarginSylNum = 1;
                list.Add(clip);
            }
            if (list != null && list.Count > 0)
            {
                // The end of the whole score has no following clip, so it keeps no right margin.
                list.Last().Header.RightMarginSylNum = 0;
            }
            return list;
        }
        /// <summary>
        /// Cuts one oversized fragment into clips. When the next syllable would bring the piece to
        /// 20 s or more, and the piece already has more than two syllables, the piece is closed: it
        /// gets a trailing silence syllable and a right margin of 2. The next piece starts with
        /// silence, then repeats the previous piece's last two syllables (left margin 2). Example:
        /// a piece at 18.5 s meeting a 2 s syllable reaches 20.5 and closes, and the 2 s syllable
        /// follows the two repeated ones.
        /// </summary>
        private static List<ScoreTemplate> SplitNoteFeatureGroup(FragmentFeature fragment)
        {
            List<ScoreTemplate> list = new List<ScoreTemplate>();
            FragmentFeature fragmentFeature = new FragmentFeature();
            ScoreTemplate clip2 = new ScoreTemplate();
            clip2.Header.RemovedSilenceTimeInSec = fragment.RemovedSilenceTimeInSec;
            for (int i = 0; i < fragment.Syllables.Count; i++)
            {
                int count = fragmentFeature.Syllables.Count;
                // With two or fewer syllables the piece is never closed, so it can grow past the
                // limit.
                if (fragmentFeature.DurationInSec + fragment.Syllables[i].DurationInSec >= MaxScoreTimeInSec && count > 2)
                {
                    SyllableFeature lastSyllable = fragmentFeature.Syllables.Last();
                    SyllableFeature secondLastSyllable = fragmentFeature.Syllables[count - 2];
                    SyllableFeature item = MusicUtility.CreateSilenceFeature(fragmentFeature.EndTimeInSec);
                    fragmentFeature.Syllables.Add(item);
                    clip2.Fragments.Add(fragmentFeature);
                    clip2.Header.RightMarginSylNum = 2;
                    list.Add(clip2);
                    fragmentFeature = new FragmentFeature();
                    // The new header replaces the default one, so only the first piece carries the
                    // fragment's removed silence. Later pieces default to a right margin of 1,
                    // which Split clears for the overall last clip.
                    clip2 = new ScoreTemplate
                    {
                        Header = new Header
                        {
                            LeftMarginSylNum = 2,
                            RightMarginSylNum = 1
                        }
                    };
                    // The silence starts one silence length before the repeated second-last
                    // syllable, rounded to three decimals.
                    item = MusicUtility.CreateSilenceFeature((float)Math.Round(secondLastSyllable.NoteFeatures.First().StartTimeInSec - item.DurationInSec, 3));
                    fragmentFeature.Syllables.Add(item);
                    fragmentFeature.Syllables.Add(secondLastSyllable);
                    fragmentFeature.Syllables.Add(lastSyllable);
                    fragmentFeature.Syllables.Add(fragment.Syllables[i]);
                }
                else
                {
                    fragmentFeature.Syllables.Add(fragment.Syllables[i]);
                }
            }
            // Whatever remains always becomes a final clip, even when the last cut happened at the
            // last syllable.
            clip2.Fragments.Add(fragmentFeature);
            list.Add(clip2);

            return list;
        }
        public static string ToLyric(this ScoreTemplate scoreTemplate)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (scoreTemplate.Fragments?.Count > 0)
            {
                foreach (FragmentFeature fragment in scoreTemplate.Fragments)
                {
                    foreach (SyllableFeature syllable in fragment.Syllables)
                    {
                        // Syllables whose first phone is judged silence are skipped. When
                        // PhoneFeatures is null, null is passed to the check.
                        if (!string.IsNullOrEmpty(syllable.Lyric) && !MusicUtility.IsSilence(syllable.PhoneFeatures?.First().PhoneName))
                        {
                            stringBuilder.Append(syllable.Lyric);
                        }
                    }
                }
            }
            // Lyrics are joined without separators and then trimmed.
            return stringBuilder.ToString().Trim();
        }
    }
}
