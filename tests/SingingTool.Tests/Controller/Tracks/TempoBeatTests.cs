/*
 * Exercises tempo and time-signature editing through TempoController, BeatController and
 * SelectingController, which all act on AppController's current model. xUnit builds a new instance
 * per test, so the constructor gives each test a fresh project and records its first tempo, whose
 * value the tests do not assume. Rows are compared as (pos, tempo) and (bar, signature) tuples.
 * State joins both into one string, so undo and redo can be checked against a snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using Xunit;

namespace SingingTool.Tests.Controller.Tracks
{
    public class TempoBeatTests
    {
        private static TempoController Tempos => TempoController.Instance;

        private static BeatController Beats => BeatController.Instance;

        private static SelectingController Selecting => SelectingController.Instance;

        private static AppController App => AppController.Instance;

        /// <summary>
        /// Tempo at pos 0 of the fresh project, read rather than assumed.
        /// </summary>
        private readonly int _firstTempo;

        public TempoBeatTests()
        {
            App.NewAppModel("");
            _firstTempo = Tempos.GetTempoList()[0].Tempo;
        }

        private static (int, int)[] TempoRows() => Tempos.GetTempoList().Select(t => (t.Pos, t.Tempo)).ToArray();

        private static (int, string)[] BeatRows() => Beats.GetBeatList().Select(b => (b.BarIndex, b.BeatSize.ToString())).ToArray();

        /// <summary>
        /// Tuples print in parentheses with a comma, such as (2880, 14000), which is the format the
        /// undo test compares against.
        /// </summary>
        private static string State() => string.Join(" ", TempoRows()) + " | " + string.Join(" ", BeatRows());

        [Fact]
        public void InsertEditSelectMoveAndDeleteTempos()
        {
            int changes = 0;
            // The handler stays on the static event, so the count only covers calls made below.
            TempoController.TempoChangedEvent += (s, e) => changes++;

            Tempos.InsertTempo(new SongTempo(1920, 12000));
            // A second tempo at the same pos replaces the first instead of adding a row.
            Tempos.InsertTempo(new SongTempo(1920, 10000));
            Assert.Equal(new[] { (0, _firstTempo), (1920, 10000) }, TempoRows());

            Tempos.EditTempos(new Dictionary<ISongTempo, SongTempo> { [Tempos.GetTempoList()[1]] = new SongTempo(2400, 15000) });
            Assert.Equal(new[] { (0, _firstTempo), (2400, 15000) }, TempoRows());

            Selecting.SelectTempo(Tempos.GetTempoList()[1], true);
            Assert.Equal(SelectElemType.SelectedElemType_Tempo, Selecting.GetSelectedElemType());
            // Moves by a pos delta: 2400 + 480 = 2880, and the moved tempo stays selected.
            Tempos.MoveSelectedTempos(480);
            Assert.Equal(new[] { (0, _firstTempo), (2880, 15000) }, TempoRows());
            Assert.Equal(2880, Tempos.GetAllSelectedTempos().Single().Pos);

            Selecting.DeleteSelectedElems();
            Assert.Equal(new[] { (0, _firstTempo) }, TempoRows());
            // The two inserts, the edit, the move and the delete each raise one change.
            Assert.Equal(5, changes);
        }

        [Fact]
        public void TheFirstTempoCannotBeMovedOrDeletedAndKeepsItsPos()
        {
            Tempos.InsertTempo(new SongTempo(960, 12000));
            // Selects the pos-0 tempo too, which the move and the delete then skip.
            Selecting.SelectTempoList(Tempos.GetTempoList().ToList(), true);

            Tempos.MoveSelectedTempos(480);
            Assert.Equal(new[] { (0, _firstTempo), (960, 12000) }, TempoRows());
            Selecting.DeleteSelectedElems();
            Assert.Equal(new[] { (0, _firstTempo) }, TempoRows());

            // The first tempo ignores the new pos 960; only its value changes.
            Tempos.EditTempos(new Dictionary<ISongTempo, SongTempo> { [Tempos.GetTempoList()[0]] = new SongTempo(960, 13000) });
            Assert.Equal(new[] { (0, 13000) }, TempoRows());
        }

        [Fact]
        public void InsertEditSelectMoveAndDeleteTimeSignatures()
        {
            int changes = 0;
            BeatController.BeatChangedEvent += (s, e) => changes++;

            // SongBeat takes numerator, denominator and bar index, so this is 3/4 at bar 3.
            Beats.InsertBeat(new SongBeat(3, 4, 3));
            Beats.EditBeats(new Dictionary<ISongBeat, SongBeat> { [Beats.GetBeatList()[1]] = new SongBeat(6, 8, 4) });
            Assert.Equal(new[] { (0, "4/4"), (4, "6/8") }, BeatRows());

            Selecting.SelectBeat(Beats.GetBeatList()[1], true);
            Assert.Equal(SelectElemType.SelectedElemType_Beat, Selecting.GetSelectedElemType());
            // Moves by a bar delta: 4 - 2 = 2.
            Beats.MoveSelectedBeats(-2);
            Assert.Equal(new[] { (0, "4/4"), (2, "6/8") }, BeatRows());

            Selecting.DeleteSelectedElems();
            Assert.Equal(new[] { (0, "4/4") }, BeatRows());
            // Insert, edit, move and delete raise one change event each.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void BarsAfterATimeSignatureChangeAndTheProtectedFirstOne()
        {
            Beats.InsertBeat(new SongBeat(3, 4, 3));

            // Bars 0-2 are 4/4 (1920 each), bar 3 on is 3/4 (1440 each, beats of 480).
            Assert.Equal(3 * 1920 + 1440 + 480, Beats.GetPosWithBarBeat(4, 1));
            // Splits a pos into bar, beat within the bar, and pos within the beat.
            Beats.ParsePosToBarBeatPos(3 * 1920 + 1440 + 480 + 100, out int bar, out int beat, out int posIndex);
            Assert.Equal((4, 1, 100), (bar, beat, posIndex));
            App.SetPlayPos(3 * 1920 + 1440 + 480 + 100);
            Assert.Equal("3/4", App.GetBeatStringForPlayCursor());
            // X is the numerator; every bar from 3 on is 3/4 because no later change exists.
            Assert.Equal(3, App.GetBeatSizeAtBarIndex(9).X);

            Selecting.SelectBeatList(Beats.GetBeatList().ToList(), true);
            // The bar-0 signature stays put while the 3/4 moves to bar 4, and the delete then
            // removes only that one.
            Beats.MoveSelectedBeats(1);
            Selecting.DeleteSelectedElems();
            Assert.Equal(new[] { (0, "4/4") }, BeatRows());

            // The bar-0 signature keeps its bar; it also sets the length of the head bar.
            Beats.EditBeats(new Dictionary<ISongBeat, SongBeat> { [Beats.GetBeatList()[0]] = new SongBeat(3, 4, 2) });
            Assert.Equal(new[] { (0, "3/4") }, BeatRows());
            // With 3/4 the head bar holds three beats of 480, which is 1440.
            Assert.Equal(1440, App.GetInvalidHeadBarsLenInPos());
        }

        [Fact]
        public void EveryTempoAndTimeSignatureChangeIsOneUndoableStep()
        {
            string before = State();
            // Seven undoable steps follow; the two select calls add none, as the undo count below
            // confirms.
            Tempos.InsertTempo(new SongTempo(1920, 12000));
            Tempos.EditTempos(new Dictionary<ISongTempo, SongTempo> { [Tempos.GetTempoList()[1]] = new SongTempo(1920, 14000) });
            Selecting.SelectTempo(Tempos.GetTempoList()[1], true);
            Tempos.MoveSelectedTempos(960);
            Beats.InsertBeat(new SongBeat(3, 4, 2));
            Beats.EditBeats(new Dictionary<ISongBeat, SongBeat> { [Beats.GetBeatList()[1]] = new SongBeat(2, 4, 2) });
            Selecting.SelectBeat(Beats.GetBeatList()[1], true);
            // The 2/4 at bar 2 moves to bar 5 and is then deleted, leaving only the bar-0
            // signature. The tempo ends at 1920 + 960 = 2880.
            Beats.MoveSelectedBeats(3);
            Selecting.DeleteSelectedElems();
            string after = State();
            Assert.Equal($"(0, {_firstTempo}) (2880, 14000) | (0, 4/4)", after);

            // Seven undos empty the list, so each change was exactly one step.
            for (int i = 0; i < 7; i++)
            {
                App.Undo();
            }
            Assert.True(App.IsUndoListEmpty());
            Assert.Equal(before, State());
            while (!App.IsRedoListEmpty())
            {
                App.Redo();
            }
            Assert.Equal(after, State());
        }

        [Fact]
        public void SelectTracksWithCtrlAndDeleteThemOrAFlag()
        {
            TrackWinController.Instance.AddSingingTrack("b");
            TrackWinController.Instance.AddSingingTrack("c");
            var tracks = App.AppModel.ReadOnlyTrackList.ToList();

            Selecting.SelectTrack(tracks[0], true);
            // The false flag adds track 2 to the selection started with true, as the assert shows.
            Selecting.SelectTrack(tracks[2], false);
            Assert.Equal(new[] { true, false, true }, tracks.Select(t => t.Selected));
            Assert.Equal(SelectElemType.SelectedElemType_Track, Selecting.GetSelectedElemType());

            Selecting.DeleteSelectedElems();
            Assert.Equal(new[] { tracks[1] }, App.AppModel.ReadOnlyTrackList);
            // The surviving track becomes the active singing track.
            Assert.True(TrackWinController.Instance.IsActiveSingingTrack((ISingingTrack)tracks[1]));

            // Picking a tempo clears the track selection.
            Selecting.SelectTrack(tracks[1], true);
            Selecting.SelectTempo(Tempos.GetTempoList()[0], true);
            Assert.False(tracks[1].Selected);

            // Deleting a selected play-range flag hides it.
            PlayRangeController.Instance.SetPlayStartPos(1920);
            Selecting.SelectPlayRangeFlag(true);
            Assert.Equal(SelectElemType.PlayRangeStart, Selecting.GetSelectedElemType());
            Selecting.DeleteSelectedElems();
            Assert.False(PlayRangeController.Instance.IsShowStartFlag);
            // Deleting the flag leaves the tempo list untouched.
            Assert.Equal(new[] { (0, _firstTempo) }, TempoRows());
        }
    }
}
