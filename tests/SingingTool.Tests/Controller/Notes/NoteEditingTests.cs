/*
 * Drives the note board's controller singletons the way its views do. It checks drawing,
 * selection, moving, resizing, deleting, lyrics, pronunciations, head tags, the clipboard, the
 * save point and guidance mode, mostly together with undo and redo. Because the state is
 * process-wide, every test starts from a new model, static events are unsubscribed in finally
 * blocks, and the warning and guidance managers are replaced with recording ones. Notes are drawn
 * at view positions, which are Head plus the stored start, and the asserts read both kinds of
 * position.
 */
using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller;
using SingingTool.Controller.Interface;
using SingingTool.Controller.NoteAct;
using SingingTool.Controller.Util;
using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;
using Xunit;

namespace SingingTool.Tests.Controller.Notes
{
    /// <summary>
    /// The note board's jobs through the controller calls its views make. Positions handed to the
    /// controller are view positions, which include the head bar.
    /// </summary>
    public class NoteEditingTests
    {
        /// <summary>
        /// These singletons are shared by every test, so state left by one test is visible to the
        /// next unless the constructor resets it.
        /// </summary>
        private static readonly EditWinController Edit = EditWinController.Instance;
        private static readonly SelectingController Select = SelectingController.Instance;
        private static readonly AppController App = AppController.Instance;

        /// <summary>
        /// Records warnings instead of showing them, so a test can count how many the validation
        /// raised.
        /// </summary>
        private class Warnings : IWarningMessageMgr
        {
            public readonly List<string> Shown = new List<string>();

            public void ShowWarning(string message) => Shown.Add(message);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. Guidance mode
        /// is switched off here in case a failed guidance test left it on.
        /// </summary>
        public NoteEditingTests()
        {
            HistoryMgr.Instance.IsInGuidanceMode = false;
            App.NewAppModel("");
        }

        /// <summary>
        /// The length of the head bar in pos; a view position minus Head gives the stored
        /// ActualStartPos, for example Head + 480 gives 480.
        /// </summary>
        private static int Head => App.GetInvalidHeadBarsLenInPos();

        private static SingingTrack Track => (SingingTrack)App.GetActiveSingingTrack();

        private static IReadOnlyList<INote> Notes => Track.ReadOnlyNoteList;

        /// <summary>
        /// Draws notes of 480 pos on key 60 at the given stored starts, in order.
        /// </summary>
        private static List<INote> DrawNotes(params int[] starts)
        {
            // Each draw must succeed. The list is read after all draws, so it holds the notes in
            // track order.
            foreach (int start in starts)
            {
                Assert.True(Edit.DrawNote(Head + start, 480, 60));
            }
            return Notes.ToList();
        }

        private static List<(int, int)> Nodes(LineParam line)
        {
            var nodes = new List<(int, int)>();
            // Includes the Begin bound node but stops before End, so two lines compare node for
            // node apart from the upper bound.
            for (var node = line.Begin; node != line.End; node = node.Next)
            {
                nodes.Add((node.Value.Pos, node.Value.Value));
            }
            return nodes;
        }

        /// <summary>
        /// Edited pitch over [start, start+480]: the "not edited" value at both ends, 60.5 keys
        /// inside.
        /// </summary>
        private static void EditPitchUnder(int start)
        {
            // -100 at both ends marks the pitch as not edited there, so only 6050 (60.5 keys at
            // 100 per key) from +100 to +400 changes the sung pitch.
            var stroke = new LineParam();
            stroke.PushBack(new LineParamNode(start, -100));
            stroke.PushBack(new LineParamNode(start + 100, 6050));
            stroke.PushBack(new LineParamNode(start + 400, 6050));
            stroke.PushBack(new LineParamNode(start + 480, -100));
            // Nodes already inside the range are dropped in favour of the stroke.
            Track.EditedPitchLine.ReplaceParamNodesInPosRange(start, start + 480, stroke);
        }

        [Fact]
        public void DrawStoresStartWithoutHeadBarAndRefusesHeadBar()
        {
            int events = 0;
            // ChangeNoteEvent is static, so the handler is removed in finally; otherwise later
            // tests would keep counting into this one.
            void Count(object sender, ToolEventArgs e) => events++;
            EditWinController.ChangeNoteEvent += Count;
            try
            {
                // A note starting 240 inside the head bar is refused.
                Assert.False(Edit.DrawNote(Head - 240, 480, 60));
                Assert.True(Edit.DrawNote(Head + 480, 240, 62));
                var note = (Note)Notes.Single();
                // StartPos keeps the view position while ActualStartPos drops the head bar; a new
                // note gets the lyric 啊.
                Assert.Equal((480, Head + 480, 240, 62, "啊"), (note.ActualStartPos, note.StartPos, note.WidthPos, note.KeyIndex, note.Lyric));
                Assert.Equal(1, events);
                App.Undo();
                Assert.Empty(Notes);
                App.Redo();
                Assert.Same(note, Notes.Single());
                // Draw, undo and redo each raise the event once, which gives 3. Redo puts back the
                // same note instance rather than a copy.
                Assert.Equal(3, events);
            }
            finally
            {
                EditWinController.ChangeNoteEvent -= Count;
            }
        }

        [Fact]
        public void SelectByClickCtrlShiftBandAllAndNone()
        {
            var notes = DrawNotes(0, 480, 960, 1440);
            // Indexes of the selected notes in track order. The handler takes a snapshot on each
            // ChangeSelectEvent to show what listeners saw.
            List<int> Selected() => Notes.Select((n, i) => n.Selected ? i : -1).Where(i => i >= 0).ToList();
            var seenInEvent = new List<List<int>>();
            void Seen(object sender, ToolEventArgs e) => seenInEvent.Add(Selected());
            SelectingController.ChangeSelectEvent += Seen;
            try
            {
                // true clears the other selections first; false adds this note to them, so the
                // result is notes 0 and 2.
                Select.SelectNote(notes[0], true);
                Select.SelectNote(notes[2], false);
                Assert.Equal(new[] { 0, 2 }, Selected());
                // Shift range and rubber band both hand over a list that replaces the selection.
                Select.SelectNoteList(notes.GetRange(1, 3), true);
                // Read from the snapshot taken in the event, which shows the selection was already
                // complete when listeners were told.
                Assert.Equal(new[] { 1, 2, 3 }, seenInEvent.Last());
                Assert.Equal(SelectElemType.SelectedElemType_Note, Select.GetSelectedElemType());
                Select.SelectNote(notes[1], true);
                // Only note 1 is selected. false extends from it to the left bound, which gives 0
                // and 1; then true extends from the first selected note, 0, to the right bound,
                // which selects all four.
                Select.SelectFromFirstSelectedNoteToRightOrLeftBound(false);
                Assert.Equal(new[] { 0, 1 }, Selected());
                Select.SelectFromFirstSelectedNoteToRightOrLeftBound(true);
                Assert.Equal(new[] { 0, 1, 2, 3 }, Selected());
                Select.UnselectAll();
                Assert.Empty(Selected());
                Assert.Equal(SelectElemType.SelectedElemType_None, Select.GetSelectedElemType());
                Select.SelectAllNote();
                Assert.Equal(4, Edit.GetAllSelectedNotes().Count);
                Assert.Equal(2, Edit.GetIndexOfNoteInActiveTrack(notes[2]));
            }
            finally
            {
                SelectingController.ChangeSelectEvent -= Seen;
            }
        }

        [Fact]
        public void DragMoveCarriesTheEditedPitchAndUndoRestoresIt()
        {
            var notes = DrawNotes(480);
            // Edits the pitch under the note at stored 480, that is, view range Head + 480 to Head
            // + 960.
            EditPitchUnder(Head + 480);
            var before = Nodes(Track.EditedPitchLine);
            // Moves the note by 480 pos and 2 keys, so the 6050 node at Head + 580 should arrive
            // at Head + 1060 as 6250 (200 more, for 2 keys).
            Edit.MoveNotes(notes, 480, 2);
            var note = (Note)notes[0];
            Assert.Equal((960, 62), (note.ActualStartPos, note.KeyIndex));
            var pitch = Nodes(Track.EditedPitchLine);
            Assert.Contains((Head + 1060, 6250), pitch);
            // The unset value -100 is moved in position but not raised with the key.
            Assert.Contains((Head + 1440, -100), pitch);
            // Nothing from the old place may remain before the new start at Head + 960; the lower
            // limit keeps the far bound node out of the check.
            Assert.DoesNotContain(pitch, n => n.Item1 > -192000 && n.Item1 < Head + 960);
            App.Undo();
            Assert.Equal((480, 60), (note.ActualStartPos, note.KeyIndex));
            // Undo restores the exact node list, not just the note's position and key.
            Assert.Equal(before, Nodes(Track.EditedPitchLine));
            App.Redo();
            Assert.Equal(pitch, Nodes(Track.EditedPitchLine));
        }

        [Fact]
        public void ArrowKeysMoveSelectedNotesAndOctaveButNotIntoHeadBar()
        {
            var notes = DrawNotes(240, 960);
            Select.SelectNote(notes[0], true);
            // Only the selected note moves: 240 to 480.
            Edit.MoveSelectedNotes(240, 0);
            Assert.Equal(480, ((Note)notes[0]).ActualStartPos);
            // Moving by -720 would put the note at -240, inside the head bar, so the whole move is
            // refused and the note stays at 480.
            Edit.MoveSelectedNotes(-720, 0);
            Assert.Equal(480, ((Note)notes[0]).ActualStartPos);
            Edit.RaiseSelectedNotesAnOctave(true);
            Assert.Equal(72, notes[0].KeyIndex);
            Edit.RaiseSelectedNotesAnOctave(false);
            Edit.RaiseSelectedNotesAnOctave(false);
            // Up one octave gives 72 and down twice gives 48, while the unselected note stays at
            // 60.
            Assert.Equal(48, notes[0].KeyIndex);
            Assert.Equal(60, notes[1].KeyIndex);
        }

        [Fact]
        public void ResizeBothEdgesAndOverlapBlocksParamMode()
        {
            var warnings = new Warnings();
            // The warning manager is static and is swapped for the recorder before any check can
            // warn.
            ValidationController.WarningMessageMgr = warnings;
            var notes = DrawNotes(0, 960);
            // The start edit is a delta. Note 1 at 960, 480 wide, moves to 720 with its end kept
            // at 1440, so its width becomes 720.
            Edit.EditNotesStartPos(new Dictionary<INote, int>() { { notes[1], -240 } });
            Assert.Equal((720, 720), (((Note)notes[1]).ActualStartPos, notes[1].WidthPos));
            // Returns false while no notes overlap.
            Assert.False(ValidationController.Instance.ValidateOverlapedNotes(true));
            // Note 0 grows to 960 wide, so it covers 0 to 960 and overlaps note 1, which now
            // starts at 720.
            Edit.EditNotesWidth(new Dictionary<INote, int>() { { notes[0], 480 } });
            Assert.Equal(960, notes[0].WidthPos);
            Assert.True(notes[0].Overlaped && notes[1].Overlaped);
            Assert.True(ValidationController.Instance.ValidateOverlapedNotes(true));
            Assert.False(ValidationController.Instance.ValidateBeforePalyOrExport());
            // Two warnings were shown across the three checks.
            Assert.Equal(2, warnings.Shown.Count);
            // One undo reverses only the width edit; note 1 keeps its moved start, and both
            // overlap flags clear.
            App.Undo();
            Assert.False(notes[0].Overlaped || notes[1].Overlaped);
            Assert.Equal(480, notes[0].WidthPos);
        }

        [Fact]
        public void DeleteSelectedNotesAndUndoPutsThemBackInOrder()
        {
            var notes = DrawNotes(0, 480, 960);
            Select.SelectNoteList(new List<INote>() { notes[0], notes[1] }, true);
            // The two deletes make two history steps; undoing both puts back the same instances in
            // their original order.
            Select.DeleteSelectedElems();
            Assert.Same(notes[2], Notes.Single());
            Edit.DeleteNotes(new List<INote>() { notes[2] });
            Assert.Empty(Notes);
            App.Undo();
            App.Undo();
            Assert.Equal(notes, Notes);
        }

        [Fact]
        public void LyricIsOneLegalUnitAndEnterSpreadsSeveral()
        {
            var notes = DrawNotes(0, 480, 960);
            Assert.True(Edit.EditNotePronouncing(notes[0], "e"));
            // Setting a character drops the pronunciation set just before it.
            Assert.True(Edit.EditNoteCharacter(notes[0], "天", false));
            Assert.Equal(("天", null), (notes[0].Lyric, notes[0].Pronouncing));
            // Gives the toneless pinyin of the character.
            Assert.Equal("tian", LyricValidationUtil.GetPronouncing(notes[0].Lyric));
            // Characters of GB 2312's second level, common in songs.
            Assert.True(Edit.EditNoteCharacter(notes[2], "嗯", false));
            Assert.Equal(new[] { "ng", "o", "o", "ei" }, "嗯噢喔诶".Select(c => LyricValidationUtil.GetPronouncing(c.ToString())));
            // Latin letters and two characters are refused, and the note keeps its lyric.
            Assert.False(Edit.EditNoteCharacter(notes[1], "la", false));
            Assert.False(Edit.EditNoteCharacter(notes[1], "星星", false));
            Assert.Equal("啊", notes[1].Lyric);
            // true spreads the characters over this note and the next ones, so 星 goes to note 1
            // and "-" replaces 嗯 on note 2; "-" makes a bend note.
            Assert.True(Edit.EditNoteCharacter(notes[1], "星-", true));
            Assert.Equal(new[] { "天", "星", "-" }, Notes.Select(n => n.Lyric));
            Assert.True(NoteUtil.IsBendNote(notes[2]));
        }

        [Fact]
        public void PronunciationIsAPinyinSyllableAndEmptyClearsIt()
        {
            var notes = DrawNotes(0);
            Assert.True(Edit.EditNotePronouncing(notes[0], "nou"));
            // Other readings of a character: 谁 shei, 俩 lia.
            Assert.True(Edit.EditNotePronouncing(notes[0], "shei") && Edit.EditNotePronouncing(notes[0], "lia"));
            // The input is trimmed and lower-cased before it is checked and stored.
            Assert.True(Edit.EditNotePronouncing(notes[0], "Hang "));
            Assert.Equal("hang", notes[0].Pronouncing);
            // An unknown syllable is refused and the previous pronunciation is kept.
            Assert.False(Edit.EditNotePronouncing(notes[0], "xyz"));
            Assert.Equal("hang", notes[0].Pronouncing);
            // An empty string clears the pronunciation to null, and undo restores "hang".
            Assert.True(Edit.EditNotePronouncing(notes[0], ""));
            Assert.Null(notes[0].Pronouncing);
            App.Undo();
            Assert.Equal("hang", notes[0].Pronouncing);
        }

        [Fact]
        public void LyricsOfARunFromOneTextAreOneUndoStep()
        {
            var notes = DrawNotes(0, 480, 960);
            // The space is dropped from the validated text, and the non-Chinese run x9 is reported
            // as illegal.
            Assert.True(LyricValidationUtil.HasIllegalCharacter("满 天x9", out string illegal, out string validated));
            Assert.Equal(("x9", "满天x9"), (illegal, validated));
            // One illegal character refuses the whole text, and no note changes.
            Assert.False(Edit.SetLyricsFromNote(notes[1], "星x"));
            // Characters fill notes from note 1 onward: 满 and 天 take notes 1 and 2, and the rest
            // find no note. All of it is one undo step.
            Assert.True(Edit.SetLyricsFromNote(notes[1], "满天，星星"));
            Assert.Equal(new[] { "啊", "满", "天" }, Notes.Select(n => n.Lyric));
            App.Undo();
            Assert.All(Notes, n => Assert.Equal("啊", n.Lyric));
        }

        [Fact]
        public void HeadTagsSilSpAndNone()
        {
            var notes = DrawNotes(0, 480, 960);
            // Only notes 0 and 2 are selected, so note 1 keeps NoTag throughout.
            Select.SelectNoteList(new List<INote>() { notes[0], notes[2] }, true);
            Edit.SetHeadTagForSelectedNotes(NoteHeadTag.SilTag);
            Assert.Equal(new[] { NoteHeadTag.SilTag, NoteHeadTag.NoTag, NoteHeadTag.SilTag }, Notes.Select(n => n.HeadTag));
            Edit.SetHeadTagForSelectedNotes(NoteHeadTag.SpTag);
            Assert.Equal(NoteHeadTag.SpTag, notes[2].HeadTag);
            Edit.SetHeadTagForSelectedNotes(NoteHeadTag.NoTag);
            Assert.All(Notes, n => Assert.Equal(NoteHeadTag.NoTag, n.HeadTag));
            App.Undo();
            // One undo reverses only the last change, so the selected notes return to SpTag.
            Assert.Equal(NoteHeadTag.SpTag, notes[0].HeadTag);
        }

        [Fact]
        public void AutoInsertSpTagsNotesAfterLongEnoughRests()
        {
            // At 90 BPM a rest of 240 pos lasts 0.33 s and one of 120 pos 0.17 s.
            var notes = DrawNotes(0, 480, 1200, 1800, 2520);
            // Note 4 follows a rest of 240 but already carries SilTag, and AutoInsertSp leaves
            // that tag in place.
            Select.SelectNote(notes[4], true);
            Edit.SetHeadTagForSelectedNotes(NoteHeadTag.SilTag);
            Edit.AutoInsertSp();
            // Notes 480 wide leave rests of 0, 240, 120 and 240. Only note 2, after the 240 rest,
            // gets SpTag; note 3, after 120, does not.
            Assert.Equal(new[] { NoteHeadTag.NoTag, NoteHeadTag.NoTag, NoteHeadTag.SpTag, NoteHeadTag.NoTag, NoteHeadTag.SilTag },
                Notes.Select(n => n.HeadTag));
        }

        [Fact]
        public void CutCopyPasteCarryTheCurveSegments()
        {
            var notes = DrawNotes(480, 960);
            EditPitchUnder(Head + 480);
            Select.SelectNote(notes[0], true);
            // The copy takes the note together with its edited pitch segment.
            ClipboardController.Instance.Copy();
            Assert.True(ClipboardController.Instance.IsClipboardContainData());
            App.SetPlayPos(Head + 1920);
            // Pasting at play position Head + 1920 places the copy at stored 1920, so the 6050
            // node at Head + 580 reappears 1440 later, at Head + 2020.
            ClipboardController.Instance.Paste();
            var pasted = (Note)Notes.Last();
            Assert.Equal((1920, 480, 60), (pasted.ActualStartPos, pasted.WidthPos, pasted.KeyIndex));
            Assert.Contains((Head + 2020, 6050), Nodes(Track.EditedPitchLine));
            Assert.Contains((Head + 580, 6050), Nodes(Track.EditedPitchLine));
            Select.SelectNote(notes[1], true);
            // Cut removes note 1, leaving note 0 and the pasted copy.
            ClipboardController.Instance.Cut();
            Assert.Equal(2, Notes.Count);
            App.SetPlayPos(0);
            // Pasting with the play position at 0 lands the cut note at stored 0.
            ClipboardController.Instance.Paste();
            Assert.Equal(new[] { 0, 480, 1920 }, Notes.Cast<Note>().Select(n => n.ActualStartPos));
            App.Undo();
            App.Undo();
            App.Undo();
            // Three undos (paste, cut, paste) restore the two original notes and remove the copied
            // pitch segment.
            Assert.Equal(notes, Notes);
            Assert.DoesNotContain((Head + 2020, 6050), Nodes(Track.EditedPitchLine));
        }

        [Fact]
        public void SavingSetsTheSavePoint()
        {
            // A fixed name in the temp folder, so each run overwrites the previous file.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "notes-savepoint.svip");
            DrawNotes(0);
            Assert.False(HistoryMgr.Instance.IsOnSavePoint());
            Assert.True(App.SaveAppProjectFile(path));
            Assert.True(HistoryMgr.Instance.IsOnSavePoint());
            DrawNotes(480);
            Assert.False(HistoryMgr.Instance.IsOnSavePoint());
            App.Undo();
            // The save point moves with the history, so undoing the change made after the save
            // returns to it.
            Assert.True(HistoryMgr.Instance.IsOnSavePoint());
            // Leaves a fresh model instead of the one that saved the file.
            App.NewAppModel("");
        }

        [Fact]
        public void GuidanceTakesOnlyTheExpectedNoteAction()
        {
            var guide = new Guide();
            // The guidance manager is static, and every history action is checked against its
            // expected action while guidance mode is on.
            HistoryMgr.GuidanceMgr = guide;
            var expected = new NoteAction();
            // The expected note is built at stored position 480, while DrawNote takes the view
            // position Head + 480.
            expected.AddNotes(new List<Note>() { new Note(480, 240, 77) }, Track);
            guide.Expected = expected;
            HistoryMgr.Instance.IsInGuidanceMode = true;
            // Key 76 does not match the expected 77, so the draw is refused and the step does not
            // advance.
            Assert.False(Edit.DrawNote(Head + 480, 240, 76));
            Assert.True(Edit.DrawNote(Head + 480, 240, 77));
            var lyric = new NoteAction();
            lyric.EditNoteCharacter(new Dictionary<Note, string>() { { Track.NoteList[0], "一" } }, Track);
            guide.Expected = lyric;
            // The wrong character is refused; the right one matches and advances the guide to its
            // second step.
            Assert.False(Edit.EditNoteCharacter(Notes[0], "二", false));
            Assert.True(Edit.EditNoteCharacter(Notes[0], "一", false));
            Assert.Equal(2, guide.Steps);
            // Switched off again so that later tests edit normally; the constructor also clears it
            // if this test fails first.
            HistoryMgr.Instance.IsInGuidanceMode = false;
        }

        /// <summary>
        /// Hands out whatever action the test sets as expected, and counts how often guidance moves
        /// on.
        /// </summary>
        private class Guide : IGuidanceMgr
        {
            public ToolAction Expected;
            public int Steps;

            public ToolAction GetCurrentStepAction() => Expected;

            public void GotoNextStep() => Steps++;
        }
    }
}
