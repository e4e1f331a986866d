using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller.NoteAct;
using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Notes;

namespace SingingTool.Controller
{
    /// <summary>
    /// The piano roll: its zoom and scroll state, and the edits of the active singing track's
    /// notes. Positions handed in and out are those of the view, which include the invalid head
    /// bars; notes store them without. Each note edit is one NoteAction through HistoryMgr, which
    /// raises ChangeNoteEvent when it is done or undone.
    /// </summary>
    public partial class EditWinController : BaseController, IScrollZoomViewController
    {
        public static EditWinController Instance { get; } = new EditWinController();

        public static event EventHandler<ToolEventArgs> ChangeNoteEvent;

        private EditWinController() : base()
        {
        }

        internal static void RaiseNoteChanged(NoteActionType type)
        {
            ChangeNoteEvent?.Invoke(Instance, new ToolEventArgs(type));
        }

        private static int HeadBarsLen => Model.AppModel.GetInvalidHeadBarsLenInPos();

        private SingingTrack ActiveTrack => GetActiveSingingTrack() as SingingTrack;

        #region - zoom and scroll -

        public int QuantizeLengthInPos => AppModel.QuantizeLengthInPos;

        public double GetPianoRollerPixPerPos()
        {
            return ToolConstValues.EditWinQuarterNoteWidthVec[CurrentAppStatus.EditWinHorizontalZoomLevel] / ToolConstValues.NposPerQuarter;
        }

        public double GetPianoRollerKeyHeightInPix()
        {
            return ToolConstValues.EditWinKeyHeightVec[CurrentAppStatus.EditWinVerticalZoomLevel];
        }

        /// <summary>
        /// MaxTrackBarsLeft whole notes past the end of the active track's last note (or of the
        /// head bars), and never less than the visible width.
        /// </summary>
        public double TotalWidthOfPianoRollerInPos()
        {
            IReadOnlyList<INote> notes = GetActiveSingingTrack()?.ReadOnlyNoteList;
            int end = notes == null || notes.Count == 0 ? HeadBarsLen : notes.Max(n => n.StartPos + n.WidthPos);
            return Math.Max(end + ToolConstValues.MaxTrackBarsLeft * ToolConstValues.NposPerQuarter * 4, CurrentAppStatus.EditAreaWidthInPos);
        }

        public void SetVisibleAreaSize(double widthInPos, double heightInKeys)
        {
            AppStatus status = CurrentAppStatus;
            bool changed = status.EditAreaWidthInPos != widthInPos || status.EditAreaHeightInKey != heightInKeys;
            status.EditAreaWidthInPos = widthInPos;
            status.EditAreaHeightInKey = heightInKeys;
            if (SetClampedOffset(status.EditAreaPosOffset, status.EditAreaKeyOffset) | changed)
            {
                RaiseEditAreaChanged();
            }
        }

        /// <summary>
        /// The key offset counts rows from the top key; both offsets are kept inside the content.
        /// </summary>
        public void SetVisibleAreaOffset(double horizontalOffsetInUnit, double verticalOffsetInUnit)
        {
            if (SetClampedOffset(horizontalOffsetInUnit, verticalOffsetInUnit))
            {
                RaiseEditAreaChanged();
            }
        }

        /// <summary>
        /// centerRow is a row offset from the top key, not a key index.
        /// </summary>
        public void VerticalScrollToMakeKeyAtCenter(double centerRow)
        {
            SetVisibleAreaOffset(CurrentAppStatus.EditAreaPosOffset, centerRow - CurrentAppStatus.EditAreaHeightInKey * 0.5);
        }

        /// <summary>
        /// pos is a view position; keyIndex is a key index whose row is centred (key - 0.5 centres
        /// the row of that key).
        /// </summary>
        public void ScrollToKeepCenterPoint(double pos, double keyIndex)
        {
            AppStatus status = CurrentAppStatus;
            SetVisibleAreaOffset(pos - status.EditAreaWidthInPos * 0.5, ToolConstValues.VisibleTopPianoKeyIndex - keyIndex - status.EditAreaHeightInKey * 0.5);
        }

        /// <summary>
        /// pos is a note's stored start; each direction in which it is out of sight is centred on
        /// it.
        /// </summary>
        public void ScrollToKeepNoteVisible(int pos, double keyIndex)
        {
            AppStatus status = CurrentAppStatus;
            double viewPos = pos + HeadBarsLen;
            double row = ToolConstValues.VisibleTopPianoKeyIndex - keyIndex;
            bool posVisible = viewPos >= status.EditAreaPosOffset && viewPos < status.EditAreaPosOffset + status.EditAreaWidthInPos;
            bool rowVisible = row >= status.EditAreaKeyOffset && row < status.EditAreaKeyOffset + status.EditAreaHeightInKey;
            SetVisibleAreaOffset(posVisible ? status.EditAreaPosOffset : viewPos - status.EditAreaWidthInPos * 0.5,
                rowVisible ? status.EditAreaKeyOffset : row - status.EditAreaHeightInKey * 0.5);
        }

        public void SetHorizontalZoomLevel(int level)
        {
            level = Math.Clamp(level, 0, ToolConstValues.EditWinQuarterNoteWidthVec.Length - 1);
            if (CurrentAppStatus.EditWinHorizontalZoomLevel != level)
            {
                CurrentAppStatus.EditWinHorizontalZoomLevel = level;
                RaiseEditWinZoomChanged();
            }
        }

        public void SetVerticalZoomLevel(int level)
        {
            level = Math.Clamp(level, 0, ToolConstValues.EditWinKeyHeightVec.Length - 1);
            if (CurrentAppStatus.EditWinVerticalZoomLevel != level)
            {
                CurrentAppStatus.EditWinVerticalZoomLevel = level;
                RaiseEditWinZoomChanged();
            }
        }

        /// <summary>
        /// The anchor position stays at the same place in the window.
        /// </summary>
        public void ZoomHorizontally(int deltaZoomLevel, double anchorPointInUnit)
        {
            double anchorPix = (anchorPointInUnit - CurrentAppStatus.EditAreaPosOffset) * GetPianoRollerPixPerPos();
            SetHorizontalZoomLevel(CurrentAppStatus.EditWinHorizontalZoomLevel + deltaZoomLevel);
            SetVisibleAreaOffset(anchorPointInUnit - anchorPix / GetPianoRollerPixPerPos(), CurrentAppStatus.EditAreaKeyOffset);
        }

        /// <summary>
        /// The centre row stays in the centre.
        /// </summary>
        public void ZoomVertically(int deltaZoomLevel)
        {
            double centerRow = CurrentAppStatus.EditAreaKeyOffset + CurrentAppStatus.EditAreaHeightInKey * 0.5;
            SetVerticalZoomLevel(CurrentAppStatus.EditWinVerticalZoomLevel + deltaZoomLevel);
            VerticalScrollToMakeKeyAtCenter(centerRow);
        }

        /// <summary>
        /// Default zoom, the start of the song, the middle of the keyboard.
        /// </summary>
        public void ReturnToDefaultEditWinState()
        {
            SetHorizontalZoomLevel(ToolConstValues.DefaultEditWinHorizontalZoolLevel);
            SetVerticalZoomLevel(ToolConstValues.DefaultEditWinVerticalZoolLevel);
            SetVisibleAreaOffset(0, (ToolConstValues.VisiblePianoKeysCount - CurrentAppStatus.EditAreaHeightInKey) * 0.5);
        }

        private bool SetClampedOffset(double posOffset, double keyOffset)
        {
            AppStatus status = CurrentAppStatus;
            posOffset = Math.Clamp(posOffset, 0, Math.Max(0, TotalWidthOfPianoRollerInPos() - status.EditAreaWidthInPos));
            keyOffset = Math.Clamp(keyOffset, 0, Math.Max(0, ToolConstValues.VisiblePianoKeysCount - status.EditAreaHeightInKey));
            if (posOffset == status.EditAreaPosOffset && keyOffset == status.EditAreaKeyOffset)
            {
                return false;
            }
            status.EditAreaPosOffset = posOffset;
            status.EditAreaKeyOffset = keyOffset;
            return true;
        }

        #endregion

        #region - notes -

        public bool HasSelectedNote()
        {
            return GetAllSelectedNotes().Count > 0;
        }

        /// <summary>
        /// The selected notes of the active track, in track order.
        /// </summary>
        public IList<INote> GetAllSelectedNotes()
        {
            return GetActiveSingingTrack()?.ReadOnlyNoteList.Where(n => n.Selected).ToList() ?? new List<INote>();
        }

        public bool HasNoteInActiveSingingTrack()
        {
            return GetActiveSingingTrack()?.ReadOnlyNoteList.Count > 0;
        }

        public int GetIndexOfNoteInActiveTrack(INote note)
        {
            IReadOnlyList<INote> notes = GetActiveSingingTrack()?.ReadOnlyNoteList;
            return notes == null ? -1 : new List<INote>(notes).IndexOf(note);
        }

        /// <summary>
        /// False, with nothing drawn, without an active singing track, inside the head bars or when
        /// guidance refuses it.
        /// </summary>
        public bool DrawNote(int startPos, int widthPos, int keyIndex)
        {
            SingingTrack track = ActiveTrack;
            if (track == null || startPos < HeadBarsLen)
            {
                return false;
            }
            var action = new NoteAction();
            action.AddNotes(new List<Note>() { new Note(startPos - HeadBarsLen, widthPos, keyIndex) }, track);
            return HistoryMgr.Instance.DoAction(action);
        }

        public void DeleteNotes(IList<INote> notes)
        {
            SingingTrack track = ActiveTrack;
            if (track != null && notes.Count > 0)
            {
                var action = new NoteAction();
                action.DeleteNotes(notes.Cast<Note>().ToList(), track);
                HistoryMgr.Instance.DoAction(action);
            }
        }

        public void MoveNotes(IList<INote> notes, int posOffset, int keyOffset)
        {
            SingingTrack track = ActiveTrack;
            if (track != null && notes.Count > 0 && (posOffset != 0 || keyOffset != 0))
            {
                var action = new NoteAction();
                action.MoveNotes(notes.Cast<Note>().ToList(), posOffset, keyOffset, track);
                HistoryMgr.Instance.DoAction(action);
            }
        }

        /// <summary>
        /// Moves nothing when a selected note would go into the head bars or off the visible keys.
        /// </summary>
        public void MoveSelectedNotes(int posOffset, int keyOffset)
        {
            IList<INote> notes = GetAllSelectedNotes();
            if (notes.All(n => n.StartPos + posOffset >= HeadBarsLen
                && n.KeyIndex + keyOffset >= ToolConstValues.InvisiblePianoBottomKeysCount
                && n.KeyIndex + keyOffset <= ToolConstValues.VisibleTopPianoKeyIndex))
            {
                MoveNotes(notes, posOffset, keyOffset);
            }
        }

        public void RaiseSelectedNotesAnOctave(bool isUp)
        {
            MoveSelectedNotes(0, isUp ? 12 : -12);
        }

        public void EditNotesWidth(IDictionary<INote, int> widthOffsets)
        {
            EditNotesLength(widthOffsets, false);
        }

        /// <summary>
        /// The left edges move by the offsets; the right edges stay.
        /// </summary>
        public void EditNotesStartPos(IDictionary<INote, int> startOffsets)
        {
            EditNotesLength(startOffsets, true);
        }

        /// <summary>
        /// Sets the note's lyric; false, with nothing changed, when the text is not one lyric unit.
        /// On Enter the text may hold several units, which go to the note and those after it.
        /// Unchanged text is accepted as it is.
        /// </summary>
        public bool EditNoteCharacter(INote note, string text, bool isEnter)
        {
            if (text == note.Lyric)
            {
                return true;
            }
            if (!isEnter && LyricValidationUtil.ConvertToNoteLyricList(text).Count != 1)
            {
                return false;
            }
            return SetLyricsFromNote(note, text);
        }

        /// <summary>
        /// Writes the lyric units of the text one per note of the active track from startNote on,
        /// as one undo step; units beyond the last note are dropped. False, with nothing changed,
        /// when the text holds an illegal character or no unit.
        /// </summary>
        public bool SetLyricsFromNote(INote startNote, string text)
        {
            SingingTrack track = ActiveTrack;
            int start = GetIndexOfNoteInActiveTrack(startNote);
            List<string> units = LyricValidationUtil.ConvertToNoteLyricList(text);
            if (start < 0 || units.Count == 0 || LyricValidationUtil.HasIllegalCharacter(text, out _, out _))
            {
                return false;
            }
            var lyrics = new Dictionary<Note, string>();
            for (int i = 0; i < units.Count && start + i < track.NoteList.Count; i++)
            {
                lyrics[track.NoteList[start + i]] = units[i];
            }
            if (lyrics.All(pair => pair.Key.Lyric == pair.Value))
            {
                return true;
            }
            var action = new NoteAction();
            action.EditNoteCharacter(lyrics, track);
            return HistoryMgr.Instance.DoAction(action);
        }

        /// <summary>
        /// Sets the pronunciation (a toneless pinyin syllable); an empty text or the lyric's own
        /// reading clears it. False, with nothing changed, for anything else.
        /// </summary>
        public bool EditNotePronouncing(INote note, string text)
        {
            string pronouncing = text?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(pronouncing) || pronouncing == LyricValidationUtil.GetPronouncing(note.Lyric))
            {
                pronouncing = null;
            }
            if (pronouncing == (string.IsNullOrEmpty(note.Pronouncing) ? null : note.Pronouncing))
            {
                return true;
            }
            if (pronouncing != null && !LyricValidationUtil.IsLegalPronouncing(pronouncing))
            {
                return false;
            }
            var action = new NoteAction();
            action.EditNotePronouncing(new Dictionary<Note, string>() { { (Note)note, pronouncing } }, ActiveTrack);
            return HistoryMgr.Instance.DoAction(action);
        }

        public void SetHeadTagForSelectedNotes(NoteHeadTag headTag)
        {
            SetHeadTag(GetAllSelectedNotes().Cast<Note>().Where(n => n.HeadTag != headTag).ToList(), headTag);
        }

        /// <summary>
        /// A breath (SP) goes on every untagged note that follows a rest of at least
        /// MinInsertSpTimeInSecond, the start of the song counting as the end of a rest.
        /// </summary>
        public void AutoInsertSp()
        {
            SingingTrack track = ActiveTrack;
            if (track == null)
            {
                return;
            }
            PosTimeConverter converter = TimeController.Instance.Converter;
            var notes = new List<Note>();
            int restStart = HeadBarsLen;
            foreach (Note note in track.NoteList)
            {
                if (note.HeadTag == NoteHeadTag.NoTag && converter.GetTime(note.StartPos) - converter.GetTime(restStart) >= ToolConstValues.MinInsertSpTimeInSecond)
                {
                    notes.Add(note);
                }
                restStart = Math.Max(restStart, note.StartPos + note.WidthPos);
            }
            SetHeadTag(notes, NoteHeadTag.SpTag);
        }

        private void SetHeadTag(IList<Note> notes, NoteHeadTag headTag)
        {
            if (notes.Count > 0)
            {
                var action = new NoteAction();
                action.EditNoteHeadTag(notes, headTag, ActiveTrack);
                HistoryMgr.Instance.DoAction(action);
            }
        }

        private void EditNotesLength(IDictionary<INote, int> offsets, bool isLeftEdge)
        {
            SingingTrack track = ActiveTrack;
            if (track != null && offsets.Count > 0)
            {
                var action = new NoteAction();
                action.EditNotesLength(offsets.ToDictionary(pair => (Note)pair.Key, pair => pair.Value), isLeftEdge, track);
                HistoryMgr.Instance.DoAction(action);
            }
        }

        #endregion
    }
}
