using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller.RedoUndo;
using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// The phones of the active singing track, made from each note's phone timing: the head phone
    /// starts HeadPhoneTimeInSec before the note, the middle phone at the note's start, and the
    /// tail phone where the note's length splits MidPartOverTailPartRatio : 1. Where silence
    /// follows a note, a hidden Sil phone marks the note's end, and one at the song's start comes
    /// before the first note, so that every head phone has a phone before it and every tail one
    /// after it (the phone board finds them by index). A note without its own timing
    /// has the default one until a boundary of it is moved.
    /// </summary>
    public class PhoneParamController : BaseController
    {
        public static PhoneParamController Instance { get; } = new PhoneParamController();

        public static event EventHandler<ToolEventArgs> ChangePhoneEvent;

        private static readonly NotePhoneInfo DefaultPhoneInfo = new NotePhoneInfo { HeadPhoneTimeInSec = 0.05f, MidPartOverTailPartRatio = 4 };

        private static readonly string[] Initials = { "zh", "ch", "sh", "b", "p", "m", "f", "d", "t", "n", "l", "g", "k", "h", "j", "q", "x", "r", "z", "c", "s", "y", "w" };

        private PhoneParamController()
        {
        }

        public PosTimeConverter GetPosTimeConverter()
        {
            return TimeController.Instance.Converter;
        }

        /// <summary>
        /// One list per note with a lyric, the phones linked in order across notes.
        /// </summary>
        public IReadOnlyList<IReadOnlyList<IPhoneItem>> GetAllPhoneListsInActiveSingingTrack()
        {
            var lists = new List<IReadOnlyList<IPhoneItem>>();
            var track = GetActiveSingingTrack() as SingingTrack;
            if (track == null)
            {
                return lists;
            }
            PosTimeConverter converter = GetPosTimeConverter();
            PhoneItem prev = null;
            for (int i = 0; i < track.NoteList.Count; i++)
            {
                Note note = track.NoteList[i];
                if (string.IsNullOrEmpty(note.Lyric))
                {
                    continue;
                }
                GetNoteTimes(note, converter, out float start, out float end);
                string pinyin = string.IsNullOrEmpty(note.Pronouncing) ? LyricValidationUtil.GetPronouncing(note.Lyric) ?? string.Empty : note.Pronouncing;
                SplitPronouncing(pinyin, out string initial, out string final, out string tail);
                var list = new List<IPhoneItem>();
                void Add(PhoneType type, float time, string name)
                {
                    var phone = new PhoneItem { Type = type, StartTimeInSec = time, PhoneName = name, KeyIndex = note.KeyIndex, BelongToNoteIndex = i, PrevItem = prev };
                    if (prev != null)
                    {
                        prev.NextItem = phone;
                    }
                    prev = phone;
                    list.Add(phone);
                }
                NotePhoneInfo info = PhoneInfo(note);
                float ratio = info.MidPartOverTailPartRatio;
                if (prev == null)
                {
                    Add(PhoneType.Sil, 0, "sil");
                }
                Add(PhoneType.Head, start - info.HeadPhoneTimeInSec, initial);
                Add(PhoneType.Mid, start, final);
                Add(PhoneType.Tail, start + (end - start) * ratio / (1 + ratio), tail);
                Note next = track.NoteList.Skip(i + 1).FirstOrDefault(n => !string.IsNullOrEmpty(n.Lyric));
                if (next == null || converter.GetTime(next.StartPos) - PhoneInfo(next).HeadPhoneTimeInSec > end)
                {
                    Add(PhoneType.Sil, end, "sil");
                }
                lists.Add(list);
            }
            return lists;
        }

        /// <summary>
        /// Moves a head or tail phone's start by the offset, as one undoable step; every phone keeps
        /// at least MinPhoneTimeLenInSec. The middle phone starts with its note and does not move.
        /// </summary>
        public void EditPhoneStartTime(IPhoneItem phone, float offsetSec)
        {
            var track = GetActiveSingingTrack() as SingingTrack;
            if (track == null || (phone.Type != PhoneType.Head && phone.Type != PhoneType.Tail))
            {
                return;
            }
            const float minLen = ToolConstValues.MinPhoneTimeLenInSec;
            Note note = track.NoteList[phone.BelongToNoteIndex];
            GetNoteTimes(note, GetPosTimeConverter(), out float start, out float end);
            float time = phone.StartTimeInSec + offsetSec;
            if (phone.ReadOnlyPrevItem != null)
            {
                time = Math.Max(time, phone.ReadOnlyPrevItem.StartTimeInSec + minLen);
            }
            if (phone.ReadOnlyNextItem != null)
            {
                time = Math.Min(time, phone.ReadOnlyNextItem.StartTimeInSec - minLen);
            }
            NotePhoneInfo old = PhoneInfo(note);
            var info = new NotePhoneInfo
            {
                HeadPhoneTimeInSec = old.HeadPhoneTimeInSec,
                MidPartOverTailPartRatio = old.MidPartOverTailPartRatio,
            };
            if (phone.Type == PhoneType.Head)
            {
                info.HeadPhoneTimeInSec = start - Math.Min(time, start - minLen);
            }
            else
            {
                time = Math.Clamp(time, start + minLen, end - minLen);
                info.MidPartOverTailPartRatio = (time - start) / (end - time);
            }
            HistoryMgr.Instance.DoAction(new NotePhoneInfoAction(note, info, () => ChangePhoneEvent?.Invoke(this, new ToolEventArgs(null))));
        }

        private static NotePhoneInfo PhoneInfo(Note note)
        {
            return note.NotePhoneInfo ?? DefaultPhoneInfo;
        }

        private static void GetNoteTimes(Note note, PosTimeConverter converter, out float start, out float end)
        {
            start = converter.GetTime(note.StartPos);
            end = converter.GetTime(note.StartPos + note.WidthPos);
        }

        /// <summary>
        /// A pinyin syllable's initial consonant, the rest, and the sound the rest ends on.
        /// </summary>
        private static void SplitPronouncing(string pinyin, out string initial, out string final, out string tail)
        {
            initial = Initials.FirstOrDefault(i => pinyin.StartsWith(i, StringComparison.Ordinal)) ?? string.Empty;
            final = pinyin.Substring(initial.Length);
            tail = final.EndsWith("ng", StringComparison.Ordinal) ? "ng" : final.Substring(Math.Max(0, final.Length - 1));
        }
    }
}
