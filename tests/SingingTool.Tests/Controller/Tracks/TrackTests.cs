/*
 * Tests track handling through TrackWinController, InstrumentController and the per-track
 * TrackChannelViewModel rows. It covers adding, deleting and activating singing tracks, loading
 * accompaniment audio, editing a row, switching singers, dragging a clip, and scrolling or zooming
 * the track window. Each test starts from a new project with one singing track for singer-a.
 * SingerPicker answers the singer dialog through TrackChannelViewModel.SelectSingerMgr. Several
 * tests check that each change is one undo step and that events fire only on real changes.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using NAudio.Wave;
using SingingTool.Controller;
using SingingTool.Controller.Interface;
using SingingTool.Controller.ViewModel;
using SingingTool.Library.Audio;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Tracks
{
    public class TrackTests
    {
        private class SingerPicker : ISelectSingerMgr
        {
            /// <summary>
            /// Id the dialog returns; null acts as a pick that keeps the current singer.
            /// </summary>
            public string Answer;
            /// <summary>
            /// Singer id the dialog was opened with.
            /// </summary>
            public string Shown;

            public string SelectSinger(string currentAISingerId)
            {
                Shown = currentAISingerId;
                return Answer;
            }
        }

        private static TrackWinController Tracks => TrackWinController.Instance;

        private static AppController App => AppController.Instance;

        private static IAppModel Model => AppController.Instance.AppModel;

        public TrackTests()
        {
            AppController.Instance.NewAppModel("singer-a");
        }

        /// <summary>
        /// One second of a stereo 44.1 kHz tone as 16-bit wav.
        /// </summary>
        private static string WriteWav()
        {
            string path = Path.Combine(Path.GetTempPath(), "tracks-accompaniment.wav");
            using (var writer = new WaveFileWriter(path, new WaveFormat(44100, 16, 2)))
            {
                // 44100 frames of four bytes each (two 16-bit channels) give the SampleCount of
                // 44100 checked below.
                writer.Write(new byte[44100 * 4], 0, 44100 * 4);
            }
            return path;
        }

        /// <summary>
        /// The compiler fills in this source file's path, so tone.mp3 is looked up beside it.
        /// </summary>
        private static string HereDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        /// <summary>
        /// Pos per second at the first tempo, with 480 pos per quarter note and the tempo as BPM
        /// times 100: 12000 gives 12000 * 480 / 100 / 60 = 960.
        /// </summary>
        private static int PosPerSecond => Model.ReadOnlyTempoList[0].Tempo * 480 / 100 / 60;

        [Fact]
        public void InsertSingingTrackAppendsItAndANullSingerAddsNothing()
        {
            int changes = 0;
            TrackWinController.ChangeTrackEvent += (s, e) => changes++;

            Tracks.AddSingingTrack("singer-b");
            // A null singer id adds no track and raises no event.
            Tracks.AddSingingTrack(null);

            Assert.Equal(new[] { "singer-a", "singer-b" }, Model.ReadOnlyTrackList.Cast<ISingingTrack>().Select(t => t.AISingerId));
            Assert.Equal(1, changes);
            // The view model holds one row per track.
            Assert.Equal(2, Tracks.TrackWinViewModelData.TrackChannelList.Count);
        }

        [Fact]
        public void InsertAccompanimentFromWavAndMp3()
        {
            InstrumentController.Instance.ReadInstrumentFile(WriteWav());
            InstrumentController.Instance.ReadInstrumentFile(Path.Combine(HereDir(), "tone.mp3"));
            // A missing file adds no track, as the count of three shows.
            InstrumentController.Instance.ReadInstrumentFile(Path.Combine(HereDir(), "missing.mp3"));

            var wav = Assert.IsType<InstrumentTrack>(Model.ReadOnlyTrackList[1]);
            var mp3 = Assert.IsType<InstrumentTrack>(Model.ReadOnlyTrackList[2]);
            Assert.Equal(3, Model.ReadOnlyTrackList.Count);
            Assert.Equal((44100.0, 2, 44100), (wav.SampleRate, wav.ChannelCount, wav.SampleCount));
            Assert.Equal((22050.0, 1, "tone"), (mp3.SampleRate, mp3.ChannelCount, mp3.Name));
            // Half a second of tone, with the encoder's padding.
            Assert.InRange(mp3.SampleCount, 11025, 13000);
            // One second at one pixel per pos is PosPerSecond pixels wide, within one.
            Assert.Equal(PosPerSecond, InstrumentController.Instance.CalcWidthInPix(wav, 1.0), 1.0);

            // The project file keeps no sound: opening the project reads it again from the files.
            string project = Path.Combine(Path.GetTempPath(), "tracks-accompaniment.svip");
            Assert.True(App.SaveAppProjectFile(project));
            App.NewAppModel("");
            Assert.True(App.OpenAppProjectFile(project, out _));
            // Buffers after reopening equal the ones read when the tracks were added.
            Assert.Equal(wav.WaveByteBuf, ((InstrumentTrack)Model.ReadOnlyTrackList[1]).WaveByteBuf);
            Assert.Equal(mp3.WaveByteBuf, ((InstrumentTrack)Model.ReadOnlyTrackList[2]).WaveByteBuf);
            App.NewAppModel("");
        }

        [Fact]
        public void DeletingTheActiveTrackPassesActiveToAnotherAndUndoBringsItBack()
        {
            Tracks.AddSingingTrack("singer-b");
            var first = (ISingingTrack)Model.ReadOnlyTrackList[0];
            var second = (ISingingTrack)Model.ReadOnlyTrackList[1];
            object activated = null;
            BaseController.ChangeActiveSingTrackEvent += (s, e) => activated = e.Param;

            // Deleting the active track hands active to the remaining one and reports it through
            // the event.
            Tracks.Deletetrack(first);
            Assert.Equal(new[] { second }, Model.ReadOnlyTrackList);
            Assert.True(Tracks.IsActiveSingingTrack(second));
            Assert.Same(second, activated);

            // Undo restores the track order and makes the deleted track active again.
            AppController.Instance.Undo();
            Assert.Equal(new[] { first, second }, Model.ReadOnlyTrackList.Cast<ISingingTrack>());
            Assert.True(Tracks.IsActiveSingingTrack(first));

            Tracks.ChangeActiveTrack(second);
            Assert.Same(second, activated);

            // With every singing track gone, a new one becomes active and the views hear of it.
            Tracks.Deletetrack(first);
            Tracks.Deletetrack(second);
            // With no singing track left, the active one is reported as null.
            Assert.Null(activated);
            Tracks.AddSingingTrack("singer-c");
            Assert.Same(Model.ReadOnlyTrackList.Single(), activated);
        }

        [Fact]
        public void MuteSoloVolumePanAndNameThroughTheTrackRow()
        {
            TrackChannelViewModel row = Tracks.TrackWinViewModelData.TrackChannelList[0];
            ITrack track = Model.ReadOnlyTrackList[0];
            int notified = 0;
            row.PropertyChanged += (s, e) => notified++;

            row.Mute = true;
            row.Solo = true;
            row.Volume = 0.25;
            row.Pan = -0.5;
            row.Name = "lead";
            // Setting the same name again raises no PropertyChanged, hence five.
            row.Name = "lead";

            Assert.Equal((true, true, 0.25, -0.5, "lead"), (track.Mute, track.Solo, track.Volume, track.Pan, track.Name));
            Assert.Equal(5, notified);
        }

        [Fact]
        public void SwitchTheSingerThroughThePicker()
        {
            var picker = new SingerPicker { Answer = "singer-c" };
            TrackChannelViewModel.SelectSingerMgr = picker;
            int raised = 0;
            TrackWinController.ChangeSingingTrackAISingerEvent += (s, e) => raised++;
            TrackChannelViewModel row = Tracks.TrackWinViewModelData.TrackChannelList[0];

            row.SwitchSinger();
            Assert.Equal("singer-a", picker.Shown);
            picker.Answer = null;
            // A null answer keeps the current singer and raises no event.
            row.SwitchSinger();

            Assert.Equal("singer-c", ((ISingingTrack)Model.ReadOnlyTrackList[0]).AISingerId);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void MoveAnAccompanimentClipCommitsOnRelease()
        {
            InstrumentController.Instance.ReadInstrumentFile(WriteWav());
            var clip = (InstrumentTrack)Model.ReadOnlyTrackList[1];
            var instruments = InstrumentController.Instance;
            int quantize = Model.QuantizeLengthInPos;

            // Dragging 2.4 grid steps to the right at one pixel per pos shows it 2 steps later.
            instruments.CalcInstrumentMovingDeltaPos(quantize * 2.4, clip, 1.0);
            // The drag snaps to whole grid steps and is only shown for now; the clip's own offset
            // stays 0 until it is committed.
            Assert.Equal(2 * quantize, instruments.GetOffsetInPos(clip));
            Assert.Equal(0, clip.OffsetInPos);
            // The left edge is drawn after the head bar.
            Assert.Equal(AppController.Instance.GetInvalidHeadBarsLenInPos() + 2 * quantize, instruments.CalcLeftInPix(clip, 1.0));

            // Release commits the shown offset to the clip.
            instruments.UpdateInstrumentTrackOffset();
            Assert.Equal(2 * quantize, clip.OffsetInPos);
            Assert.Equal(2 * quantize, instruments.GetOffsetInPos(clip));
        }

        [Fact]
        public void EveryTrackChangeIsOneUndoableStep()
        {
            var track = (SingingTrack)Model.ReadOnlyTrackList[0];
            TrackChannelViewModel.SelectSingerMgr = new SingerPicker { Answer = "singer-c" };
            TrackChannelViewModel row = Tracks.TrackWinViewModelData.TrackChannelList[0];
            InstrumentController.Instance.ReadInstrumentFile(WriteWav());
            var clip = (InstrumentTrack)Model.ReadOnlyTrackList[1];
            Tracks.AddSingingTrack("singer-b");
            var added = Model.ReadOnlyTrackList[2];
            row.Volume = 0.1;
            row.SwitchSinger();
            Tracks.SetReverbPresetValueForActiveSingingTrack(ReverbPreset.PLATECLEAR);
            // Computing the drag adds no step; the commit on the next line does.
            InstrumentController.Instance.CalcInstrumentMovingDeltaPos(Model.QuantizeLengthInPos, clip, 1.0);
            InstrumentController.Instance.UpdateInstrumentTrackOffset();
            Tracks.Deletetrack(added);

            // Adding the wav, adding a track, the volume, the singer, the reverb, the clip offset
            // and the delete make seven steps.
            for (int i = 0; i < 7; i++)
            {
                AppController.Instance.Undo();
            }
            Assert.True(AppController.Instance.IsUndoListEmpty());
            Assert.Equal(new ITrack[] { track }, Model.ReadOnlyTrackList);
            // 0.7 is the singing track's volume before the edit.
            Assert.Equal((0.7, "singer-a", ReverbPreset.NONE, 0), (track.Volume, track.AISingerId, track.ReverbPreset, clip.OffsetInPos));

            while (!AppController.Instance.IsRedoListEmpty())
            {
                AppController.Instance.Redo();
            }
            Assert.Equal(new ITrack[] { track, clip }, Model.ReadOnlyTrackList);
            Assert.Equal((0.1, "singer-c", ReverbPreset.PLATECLEAR, Model.QuantizeLengthInPos),
                (track.Volume, track.AISingerId, track.ReverbPreset, clip.OffsetInPos));
        }

        [Fact]
        public void ScrollAndZoomTheTrackWindowStayInsideTheContent()
        {
            Tracks.ReturnToDefaultTrakWinState();
            int zooms = 0, scrolls = 0;
            TrackWinController.ChangeTrackWinZoomEvent += (s, e) => zooms++;
            TrackWinController.ChangeTrackAreaEvent += (s, e) => scrolls++;
            var status = Tracks.AppStatus;
            Tracks.SetVisibleAreaSize(2000, 1);

            // The pos offset 1000 is kept while the channel offset 5 comes back to 0.
            Tracks.SetVisibleAreaOffset(1000, 5);
            Assert.Equal((1000.0, 0.0), (status.TrackAreaPosOffset, status.TrackAreaChannelOffset));
            Assert.Equal(1000.0, Tracks.TrackWinViewModelData.TrackWinAreaPosOffset);
            Tracks.SetVisibleAreaOffset(1e9, 0);
            // An offset past the content is clamped so the view ends at MaxTrackLengthInPos.
            Assert.Equal(Tracks.MaxTrackLengthInPos - 2000, status.TrackAreaPosOffset);
            // Zoomed out at the end, the view reports a wider area: the offset comes back inside.
            Tracks.SetHorizontalZoomLevel(1);
            Tracks.SetVisibleAreaSize(4000, 1);
            Assert.Equal(Tracks.MaxTrackLengthInPos - 4000, status.TrackAreaPosOffset);
            Tracks.SetHorizontalZoomLevel(2);
            Tracks.SetVisibleAreaSize(2000, 1);

            // Zooming in around pos 3000 keeps it at the same place in the window.
            Tracks.SetVisibleAreaOffset(2000, 0);
            // At zoom level 2 a pos is 0.05 pixels and at level 3 it is 0.08. The offset moves so
            // pos 3000 keeps its pixel, making (3000 - offset) * 0.08 equal the value before.
            double pixBefore = (3000 - status.TrackAreaPosOffset) * 0.05;
            Tracks.ZoomHorizontally(+1, 3000);
            Assert.Equal(3, status.TrackWinHorizontalZoomLevel);
            Assert.Equal(pixBefore, (3000 - status.TrackAreaPosOffset) * 0.08, 6);
            Tracks.SetVerticalZoomLevel(99);
            // Asking for level 99 leaves the vertical zoom at 2.
            Assert.Equal(2, status.TrackWinVerticalZoomLevel);
            Tracks.SetVerticalZoomLevel(2);

            Tracks.ReturnToDefaultTrakWinState();
            Assert.Equal((2, 0, 0.0), (status.TrackWinHorizontalZoomLevel, status.TrackWinVerticalZoomLevel, status.TrackAreaPosOffset));
            // The counts cover only events raised after the handlers were attached.
            Assert.Equal((5, 6), (zooms, scrolls));
        }
    }
}
