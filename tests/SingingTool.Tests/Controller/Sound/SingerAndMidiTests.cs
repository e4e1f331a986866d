/*
 * Checks the singer list from the singing service and a MIDI round trip. A track picked from a
 * MIDI file becomes notes of the active singing track as one undoable step, and writing the song
 * back gives the same notes. MidiPicker answers the file and track dialogs through
 * MidiController.MidiSelectWinMgr, so the import runs without a window. SoundKit.NewSong resets
 * the song and the service address first.
 */
using System.Collections.Generic;
using System.Linq;
using NAudio.Midi;
using SingingTool.Controller;
using SingingTool.Controller.Interface;
using SingingTool.Model;
using SingingTool.Model.Singer;
using Xunit;
using static SingingTool.Tests.Controller.Sound.SoundKit;
using MidiController = SingingTool.Controller.MidiController;

namespace SingingTool.Tests.Controller.Sound
{
    public class SingerAndMidiTests
    {
        private static AppController App => AppController.Instance;

        /// <summary>
        /// Answers the import dialogs: it returns the preset path, picks the last listed track, and
        /// keeps the list it was shown so the test can check it.
        /// </summary>
        private sealed class MidiPicker : IMidiSelectWinMgr
        {
            public string File;
            public IList<(int Id, string TrackName, int NoteCount)> Shown;

            public string SelectMidiFile() => File;

            public int SelectMidiTrack(IList<(int Id, string TrackName, int NoteCount)> tracks)
            {
                Shown = tracks;
                return tracks.Count - 1;
            }
        }

        [Fact]
        public void TheSingersAreListedAndOneIsPicked()
        {
            NewSong();
            var singers = AISingerController.Instance.AllSingers;
            Assert.Equal(new[] { "singer-1", "singer-2", "singer-3" }, singers.Keys);

            App.NewAppModel(singers["singer-2"].Id);
            var singer = AISingerController.Instance.TryGetAISingerById(App.GetActiveSingingTrack().AISingerId);
            Assert.Equal(("Haoran", Gender.Male, "#3C8DDE", 81, 55), (singer.Name, singer.Gender, singer.ThemeColorCode, singer.HighPitchKeyIndex, singer.LowPitchKeyIndex));
            Assert.Null(AISingerController.Instance.TryGetAISingerById("nobody"));
        }

        [Fact]
        public void NoSingerListIsTheStartUpNetworkFailure()
        {
            NewSong();
            AppConfig.Default.SingingServiceUrl = "http://127.0.0.1:1";
            // Port 1 on the local host is expected to have no listener, so fetching the list fails
            // and must surface as the start-up network exception.
            Assert.Throws<XStudioCheckNetWorkWhenInitException>(() => AISingerController.Instance.FetchAllSingers());
        }

        [Fact]
        public void AMidiTrackIsImportedAsOneStepAndExportedWithTheSameNotes()
        {
            using var folder = new SampleProject();
            // Each note is (start tick, length, MIDI key) at 960 ticks per quarter note.
            var notes = new[] { (0, 960, 60), (960, 960, 62), (1920, 1920, 64) };
            var song = new MidiEventCollection(1, 960);
            // Track 0 carries only the tempo: 500000 microseconds per quarter note is 120 BPM. It
            // has no notes and is not offered in the picker list.
            song.AddTrack().Add(new TempoEvent(500000, 0));
            song.AddTrack().Add(new TextEvent("drums", MetaEventType.SequenceTrackName, 0));
            var melody = song.AddTrack();
            melody.Add(new TextEvent("melody", MetaEventType.SequenceTrackName, 0));
            foreach (var (start, length, key) in notes)
            {
                var on = new NoteOnEvent(start, 1, key, 100, length);
                melody.Add(on);
                melody.Add(on.OffEvent);
            }
            // One channel-10 note on the drums track gives the picker two tracks with notes.
            // song[1][1] is this note on, because index 0 is the name event.
            song[1].Add(new NoteOnEvent(0, 10, 36, 100, 240));
            song[1].Add(((NoteOnEvent)song[1][1]).OffEvent);
            // Sorts each track and adds the end-of-track events NAudio needs before export.
            song.PrepareForExport();
            var picker = new MidiPicker { File = folder.PathOf("in.mid") };
            MidiFile.Export(picker.File, song);
            NewSong();
            MidiController.MidiSelectWinMgr = picker;

            MidiController.Instance.DoImportMidiTrack();
            // Tracks are listed with their MIDI index, name and note count, and the picker returns
            // the last one, the melody.
            Assert.Equal(new[] { (1, "drums", 1), (2, "melody", 3) }, picker.Shown);
            var track = (SingingTrack)App.GetActiveSingingTrack();
            // MIDI note 60 (C4) is key 72, as the keyboard names keys.
            var imported = new[] { (0, 480, 72), (480, 480, 74), (960, 960, 76) };
            // Ticks are halved from 960 to 480 per quarter note, so (960, 960, 62) becomes (480,
            // 480, 74).
            Assert.Equal(imported, track.NoteList.Select(n => (n.ActualStartPos, n.WidthPos, n.KeyIndex)));
            // One undo clears all three notes, which shows the import was a single step. Redo
            // restores them for the export.
            App.Undo();
            Assert.Empty(track.NoteList);
            App.Redo();

            string outPath = folder.PathOf("out.mid");
            Assert.True(MidiController.Instance.WriteMidiFile(outPath));
            var written = new MidiFile(outPath, true);
            // The export uses 480 per quarter note, with the tempo and a 4/4 signature in track 0
            // and the notes in track 1. Adding 12 to each written key maps it back to the key
            // index.
            Assert.Equal(480, written.DeltaTicksPerQuarterNote);
            Assert.Equal(500000, written.Events[0].OfType<TempoEvent>().Single().MicrosecondsPerQuarterNote);
            Assert.Equal("4/4", written.Events[0].OfType<TimeSignatureEvent>().Single().TimeSignature);
            Assert.Equal(imported, written.Events[1].OfType<NoteOnEvent>().Select(n => ((int)n.AbsoluteTime, n.NoteLength, n.NoteNumber + 12)));
        }
    }
}
