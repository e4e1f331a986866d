/*
 * Renders songs to WAV files through PlayControllerMgr and checks the audio with NAudio.
 * SongWithAccompaniment adds a half-second 1 kHz WAV at a 960-pos offset to SoundKit's NewSong, so
 * one test can measure where sound begins and how long the file is at both output rates, and
 * another can check that a cancelled export leaves no file. The vibrato test sings one long note
 * instead and measures how much its period varies before and inside the vibrato range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using Xunit;
using static SingingTool.Tests.Controller.Sound.SoundKit;

namespace SingingTool.Tests.Controller.Sound
{
    public class ExportTests
    {
        /// <summary>
        /// A song whose only sound is a half-second 1 kHz accompaniment one second (960 pos) after
        /// the head bar.
        /// </summary>
        private static AppModel SongWithAccompaniment(SampleProject folder)
        {
            var model = NewSong();
            string wave = folder.PathOf("backing.wav");
            // Stereo float at 44100 Hz; 22050 frames give half a second, each written as an
            // identical left/right pair.
            using (var writer = new WaveFileWriter(wave, WaveFormat.CreateIeeeFloatWaveFormat(44100, 2)))
            {
                for (int i = 0; i < 44100 / 2; i++)
                {
                    float s = (float)Math.Sin(2 * Math.PI * 1000 * i / 44100);
                    writer.WriteSamples(new[] { s, s }, 0, 2);
                }
            }
            var backing = InstrumentTrackExtensions.BuildInstrumentTrack(wave);
            // The export test expects sound to begin one second into the file, so rendering must
            // honour this offset.
            backing.OffsetInPos = 960;
            model.TrackList.Add(backing);
            return model;
        }

        [Theory]
        [InlineData(false, 44100)]
        [InlineData(true, 48000)]
        public async Task WaveExportPutsTheAccompanimentAtItsOffset(bool is48k, int rate)
        {
            using var folder = new SampleProject();
            SongWithAccompaniment(folder);
            string path = folder.PathOf("song.wav");

            // is48k selects the output rate; the inline data pairs false with 44100 and true with
            // 48000.
            Assert.True(await PlayControllerMgr.ExportAllTracksInOneWaveFile(path, is48k, new CancellationTokenSource()));

            using var reader = new WaveFileReader(path);
            // The file is expected to be 16-bit stereo whatever the source format.
            Assert.Equal((rate, 16, 2), (reader.WaveFormat.SampleRate, reader.WaveFormat.BitsPerSample, reader.WaveFormat.Channels));
            // SampleCount counts frames, so two channels need twice as many floats.
            var samples = new float[reader.SampleCount * 2];
            reader.ToSampleProvider().Read(samples, 0, samples.Length);
            // The first interleaved sample above 0.01, halved to a frame index; at 48000 Hz it
            // must fall within 240 frames of 48000.
            int onset = Array.FindIndex(samples, s => Math.Abs(s) > 0.01f) / 2;
            Assert.InRange(onset, rate - rate / 200, rate + rate / 200);
            // One second of silence plus half a second of tone gives 1.5 s.
            Assert.InRange(reader.TotalTime.TotalSeconds, 1.49, 1.51);
        }

        /// <summary>
        /// A two-second A4 whose vibrato dialog gave it the default vibrato over 30%..100%: the
        /// tone is steady before the range and swings inside it.
        /// </summary>
        [Fact]
        public async Task ANoteIsSungWithTheVibratoItWasGiven()
        {
            using var folder = new SampleProject();
            var model = NewSong((0, 1920, 81));
            var note = ((SingingTrack)model.TrackList[0]).NoteList[0];
            var vibrato = VibratoParamController.Instance;
            // Opens the note for editing and commits the editing vibrato unchanged, so the note
            // keeps the default vibrato over the default range.
            vibrato.InitForEditingVibrato(new List<INote> { note }, note);
            vibrato.UpdateEditingNotesVibrato(vibrato.EditingVibrato);
            string path = folder.PathOf("song.wav");

            Assert.True(await PlayControllerMgr.ExportAllTracksInOneWaveFile(path, true, new CancellationTokenSource()));

            using var reader = new WaveFileReader(path);
            var samples = new float[reader.SampleCount * 2];
            reader.ToSampleProvider().Read(samples, 0, samples.Length);
            // Periods in samples between rising zero crossings of the left channel.
            int Swing(double from, double to)
            {
                // Scans the frames from..to; a rise is where the previous left sample is negative
                // and the current one is not, since 2i-2 and 2i are consecutive left samples.
                var rises = Enumerable.Range((int)(from * Rate), (int)((to - from) * Rate))
                    .Where(i => samples[2 * i - 2] < 0 && samples[2 * i] >= 0).ToList();
                var periods = rises.Zip(rises.Skip(1), (a, b) => b - a).ToList();
                // The swing is the longest period minus the shortest; a steady tone varies by at
                // most one sample.
                return periods.Max() - periods.Min();
            }
            Assert.InRange(Swing(0.05, 0.55), 0, 1);
            // 30% of the two-second note starts at 0.6 s, so 1.0..1.9 s lies inside the range and
            // 0.05..0.55 s lies before it.
            Assert.InRange(Swing(1.0, 1.9), 4, 12);
        }

        [Fact]
        public async Task ACancelledExportLeavesNoFile()
        {
            using var folder = new SampleProject();
            var model = SongWithAccompaniment(folder);
            // Mutes the first track, leaving only the accompaniment to render.
            model.TrackList[0].Mute = true;
            string path = folder.PathOf("song.wav");
            var cts = new CancellationTokenSource();
            // Cancelled before the call; ThrowsAnyAsync accepts OperationCanceledException or any
            // subclass of it.
            cts.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => PlayControllerMgr.ExportAllTracksInOneWaveFile(path, false, cts));
            Assert.False(File.Exists(path));
        }
    }
}
