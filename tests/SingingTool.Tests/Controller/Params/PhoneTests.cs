/*
 * Tests for phone boundaries built by PhoneParamController from each note's lyric and
 * NotePhoneInfo. A boundary drag is stored back into the note: a head start becomes
 * HeadPhoneTimeInSec, and a tail start becomes MidPartOverTailPartRatio. Drags are clamped so no
 * phone gets shorter than MinPhoneTimeLenInSec. Every edit, undo and redo raises ChangePhoneEvent
 * once.
 */
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Params
{
    public class PhoneTests
    {
        [Fact]
        public void ADrawnNoteShowsItsPhonesAndAMovedBoundaryIsStored()
        {
            ParamKit.NewTrack();
            int head = AppController.Instance.GetInvalidHeadBarsLenInPos();
            Assert.True(EditWinController.Instance.DrawNote(head, 960, 60));
            var note = (Note)AppController.Instance.GetActiveSingingTrack().ReadOnlyNoteList[0];
            Assert.True(EditWinController.Instance.EditNoteCharacter(note, "春", false));
            var phones = PhoneParamController.Instance;

            var list = phones.GetAllPhoneListsInActiveSingingTrack().Single();
            Assert.Equal(new[] { "sil", "ch", "un", "n", "sil" }, list.Select(p => p.PhoneName));
            // Moving the middle phone's start 0.1 s earlier lengthens the head phone by 0.1 s.
            phones.EditPhoneStartTime(list[1], -0.1f);
            float headLength = list[2].StartTimeInSec - list[1].StartTimeInSec + 0.1f;
            Assert.Equal(headLength, note.NotePhoneInfo.HeadPhoneTimeInSec, 4);
            Assert.Equal(list[1].StartTimeInSec - 0.1f, phones.GetAllPhoneListsInActiveSingingTrack()[0][1].StartTimeInSec, 4);
            // The head stops short of the song's start.
            phones.EditPhoneStartTime(list[1], -100);
            // A drag far past the song's start is held at MinPhoneTimeLenInSec.
            Assert.Equal(ToolConstValues.MinPhoneTimeLenInSec, phones.GetAllPhoneListsInActiveSingingTrack()[0][1].StartTimeInSec, 4);
            AppController.Instance.Undo();
            AppController.Instance.Undo();
            // Two undos remove both edits, and the note is left with no NotePhoneInfo, as it was
            // before the first drag.
            Assert.Null(note.NotePhoneInfo);
        }

        [Fact]
        public void PhoneBoundaryIsDraggedKeepingTheShortestPhoneWithUndo()
        {
            // 90 BPM: 720 pos a second, after a 1920-pos head bar.
            var first = new Note(0, 960, 60, "山") { NotePhoneInfo = new NotePhoneInfo { HeadPhoneTimeInSec = 0.1f, MidPartOverTailPartRatio = 3 } };
            var second = new Note(960, 960, 62, "好") { Pronouncing = "hao", NotePhoneInfo = new NotePhoneInfo { HeadPhoneTimeInSec = 0.2f, MidPartOverTailPartRatio = 1 } };
            ParamKit.NewTrack(first, second);
            var phones = PhoneParamController.Instance;
            int raised = 0;
            PhoneParamController.ChangePhoneEvent += (s, e) => raised++;

            var lists = phones.GetAllPhoneListsInActiveSingingTrack();
            // The first list ends with n and no closing sil, because the second note starts right
            // where the first ends.
            Assert.Equal(new[] { "sil", "sh", "an", "n" }, lists[0].Select(p => p.PhoneName));
            Assert.Equal(new[] { PhoneType.Head, PhoneType.Mid, PhoneType.Tail, PhoneType.Sil }, lists[1].Select(p => p.Type));
            var tail = lists[0][3];
            // The note starts at 1920 / 720 = 8/3 s and lasts 960 / 720 = 4/3 s. A 3:1 mid-to-tail
            // split gives a 1 s middle and a 1/3 s tail, so the tail starts at 8/3 + 1.
            Assert.Equal(8f / 3 + 1, tail.StartTimeInSec, 4);
            Assert.Same(lists[1][0], tail.ReadOnlyNextItem);
            // 11/3 s times 720 is 2640 pos. Float rounding can land one pos below that, hence the
            // range.
            Assert.InRange(TimeController.Instance.GetPos(tail.StartTimeInSec), 1920 + 719, 1920 + 720);

            // The tail dragged far right stops MinPhoneTimeLenInSec before the next note's head.
            phones.EditPhoneStartTime(tail, 5);
            // The second note starts at 1920 + 960 = 2880 pos, which is 4 s, and its 0.2 s head
            // starts at 3.8 s.
            float headOfSecond = 4 - 0.2f;
            float tailStart = phones.GetAllPhoneListsInActiveSingingTrack()[0][3].StartTimeInSec;
            Assert.Equal(headOfSecond - ToolConstValues.MinPhoneTimeLenInSec, tailStart, 4);
            // The second note's head dragged right stops before its middle phone.
            phones.EditPhoneStartTime(phones.GetAllPhoneListsInActiveSingingTrack()[1][0], 1);
            Assert.Equal(ToolConstValues.MinPhoneTimeLenInSec, second.NotePhoneInfo.HeadPhoneTimeInSec, 4);

            AppController.Instance.Undo();
            // The first undo reverts only the head drag.
            Assert.Equal(0.2f, second.NotePhoneInfo.HeadPhoneTimeInSec);
            AppController.Instance.Undo();
            // The tail drag was stored as a new mid-to-tail ratio, so undoing it restores 3.
            Assert.Equal(3f, first.NotePhoneInfo.MidPartOverTailPartRatio);
            AppController.Instance.Redo();
            Assert.Equal(tailStart, phones.GetAllPhoneListsInActiveSingingTrack()[0][3].StartTimeInSec, 4);
            // Two edits, two undos and one redo.
            Assert.Equal(5, raised);
        }
    }
}
