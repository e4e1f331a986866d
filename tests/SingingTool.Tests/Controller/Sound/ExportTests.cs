using System;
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
            using (var writer = new WaveFileWriter(wave, WaveFormat.CreateIeeeFloatWaveFormat(44100, 2)))
            {
                for (int i = 0; i < 44100 / 2; i++)
                {
                    float s = (float)Math.Sin(2 * Math.PI * 1000 * i / 44100);
                    writer.WriteSamples(new[] { s, s }, 0, 2);
                }
            }
            var backing = InstrumentTrackExtensions.BuildInstrumentTrack(wave);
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

            Assert.True(await PlayControllerMgr.ExportAllTracksInOneWaveFile(path, is48k, new CancellationTokenSource()));

            using var reader = new WaveFileReader(path);
            Assert.Equal((rate, 16, 2), (reader.WaveFormat.SampleRate, reader.WaveFormat.BitsPerSample, reader.WaveFormat.Channels));
            var samples = new float[reader.SampleCount * 2];
            reader.ToSampleProvider().Read(samples, 0, samples.Length);
            int onset = Array.FindIndex(samples, s => Math.Abs(s) > 0.01f) / 2;
            Assert.InRange(onset, rate - rate / 200, rate + rate / 200);
            Assert.InRange(reader.TotalTime.TotalSeconds, 1.49, 1.51);
        }

        [Fact]
        public async Task ACancelledExportLeavesNoFile()
        {
            using var folder = new SampleProject();
            var model = SongWithAccompaniment(folder);
            model.TrackList[0].Mute = true;
            string path = folder.PathOf("song.wav");
            var cts = new CancellationTokenSource();
            cts.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => PlayControllerMgr.ExportAllTracksInOneWaveFile(path, false, cts));
            Assert.False(File.Exists(path));
        }
    }
}
