using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Const;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;
using SingingTool.Model.Notes;

namespace SingingTool.Controller.NoteAct
{
    /// <summary>
    /// One undoable edit of the notes of a singing track: notes added or deleted, fields of notes
    /// changed, and the edited lines that change with them. The state of each note and the nodes of
    /// each line before and after are kept, so undo and redo restore them exactly; the note list
    /// stays sorted and its overlap flags right. Two actions are the same when they make the same
    /// change to the same track (guidance compares them): added notes by value, edited notes by
    /// instance and their new state.
    /// </summary>
    public class NoteAction : ToolAction
    {
        private readonly record struct NoteState(int Start, int Width, int Key, string Lyric, string Pronouncing, NoteHeadTag HeadTag)
        {
            public static NoteState Of(Note note)
            {
                return new NoteState(note.ActualStartPos, note.WidthPos, note.KeyIndex, note.Lyric, note.Pronouncing, note.HeadTag);
            }

            public void ApplyTo(Note note)
            {
                note.ActualStartPos = Start;
                note.WidthPos = Width;
                note.KeyIndex = Key;
                note.Lyric = Lyric;
                note.Pronouncing = Pronouncing;
                note.HeadTag = HeadTag;
            }
        }

        private NoteActionType _type;
        private SingingTrack _track;
        private readonly List<Note> _added = new List<Note>();
        private readonly List<Note> _deleted = new List<Note>();
        private readonly Dictionary<Note, NoteState> _before = new Dictionary<Note, NoteState>();
        private readonly Dictionary<Note, NoteState> _after = new Dictionary<Note, NoteState>();
        private readonly List<(LineParam Line, LineParam Before, LineParam After, Action Changed)> _lines = new List<(LineParam, LineParam, LineParam, Action)>();

        public void AddNotes(IList<Note> notes, SingingTrack track)
        {
            SetTypeAndTrack(NoteActionType.Add, track);
            _added.AddRange(notes);
        }

        public void DeleteNotes(IList<Note> notes, SingingTrack track)
        {
            SetTypeAndTrack(NoteActionType.Delete, track);
            _deleted.AddRange(notes);
        }

        /// <summary>
        /// A note whose lyric changes loses its pronunciation, which belonged to the old lyric.
        /// </summary>
        public void EditNoteCharacter(Dictionary<Note, string> lyrics, SingingTrack track)
        {
            Edit(NoteActionType.EditLyric, track, lyrics.Keys, (note, s) => s with { Lyric = lyrics[note], Pronouncing = lyrics[note] == s.Lyric ? s.Pronouncing : null });
        }

        public void EditNotePronouncing(Dictionary<Note, string> pronouncings, SingingTrack track)
        {
            Edit(NoteActionType.EditPronouncing, track, pronouncings.Keys, (note, s) => s with { Pronouncing = pronouncings[note] });
        }

        public void EditNoteHeadTag(IList<Note> notes, NoteHeadTag headTag, SingingTrack track)
        {
            Edit(NoteActionType.EditHeadTag, track, notes, (note, s) => s with { HeadTag = headTag });
        }

        /// <summary>
        /// Moves the left edges (the right edges stay) or the right edges of the notes by their
        /// offsets.
        /// </summary>
        public void EditNotesLength(IDictionary<Note, int> offsets, bool isLeftEdge, SingingTrack track)
        {
            Edit(NoteActionType.ChangeLength, track, offsets.Keys, (note, s) => isLeftEdge
                ? s with { Start = s.Start + offsets[note], Width = s.Width - offsets[note] }
                : s with { Width = s.Width + offsets[note] });
        }

        /// <summary>
        /// The edited pitch under each note (its nodes from start to end) moves with it, by the
        /// same positions and keys; nodes at the "not edited" value keep it.
        /// </summary>
        public void MoveNotes(IList<Note> notes, int posOffset, int keyOffset, SingingTrack track)
        {
            Edit(NoteActionType.Move, track, notes, (note, s) => s with { Start = s.Start + posOffset, Key = s.Key + keyOffset });
            LineParam pitch = track.EditedPitchLine.Copy();
            List<LineParam> segments = notes.Select(n => pitch.ReplaceParamNodesInPosRange(n.StartPos, n.StartPos + n.WidthPos, new LineParam())).ToList();
            foreach (LineParam segment in segments.Where(s => s.Length() > 0))
            {
                segment.OffsetNodesPosValue(posOffset, keyOffset * ToolConstValues.PitchSizePerKey, ToolConstValues.DirectCurrentPitchValue);
                pitch.ReplaceParamNodesInPosRange(segment.Begin.Value.Pos, segment.Back.Pos, segment);
            }
            SetLineContent(track.EditedPitchLine, pitch, PitchParamController.RaisePitchChanged);
        }

        /// <summary>
        /// The line holds the nodes of content once the action is done; changed tells the line's
        /// views after each change.
        /// </summary>
        public void SetLineContent(LineParam line, LineParam content, Action changed)
        {
            _lines.Add((line, line.Copy(), content.Copy(), changed));
        }

        public override void Do()
        {
            Apply(_after, _deleted, _added, true);
        }

        public override void Undo()
        {
            Apply(_before, _added, _deleted, false);
        }

        public override bool IsSameAs(ToolAction other)
        {
            return other is NoteAction action && action._type == _type && action._track == _track
                && action._added.Select(NoteState.Of).SequenceEqual(_added.Select(NoteState.Of))
                && action._deleted.SequenceEqual(_deleted)
                && action._after.Count == _after.Count
                && action._after.All(pair => _after.TryGetValue(pair.Key, out NoteState state) && state == pair.Value);
        }

        private void SetTypeAndTrack(NoteActionType type, SingingTrack track)
        {
            _type = type;
            _track = track;
        }

        private void Edit(NoteActionType type, SingingTrack track, IEnumerable<Note> notes, Func<Note, NoteState, NoteState> edit)
        {
            SetTypeAndTrack(type, track);
            foreach (Note note in notes)
            {
                _before[note] = NoteState.Of(note);
                _after[note] = edit(note, _before[note]);
            }
        }

        /// <summary>
        /// Changed notes are taken out and put back, so the list sorts them again.
        /// </summary>
        private void Apply(Dictionary<Note, NoteState> states, List<Note> outNotes, List<Note> inNotes, bool isDone)
        {
            var list = _track.NoteList;
            foreach (Note note in outNotes.Concat(states.Keys))
            {
                list.Remove(note);
            }
            foreach (var pair in states)
            {
                pair.Value.ApplyTo(pair.Key);
            }
            list.InsertListItemsInOrder(states.Keys.Concat(inNotes).ToList());
            foreach (var line in _lines)
            {
                line.Line.Clone(isDone ? line.After : line.Before);
                line.Changed();
            }
            EditWinController.RaiseNoteChanged(_type);
        }
    }
}
