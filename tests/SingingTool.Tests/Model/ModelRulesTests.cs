/*
 * Tests model rules: note ordering and overlap marks in a track's note list, and pos/time
 * conversion across a tempo change. It also checks settings that persist from one AppConfig or
 * AccountConfig instance to the next. WAV files of several bit depths are loaded as instrument
 * tracks with float samples. Each test builds its own objects, and the WAV test writes into a
 * SampleProject folder that is deleted on dispose.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using SingingTool.Model.SingingGeneralConcept;
using Xunit;

namespace SingingTool.Tests.Model
{
    public class ModelRulesTests
    {
        [Fact]
        public void NoteListKeepsOrderAndMarksOverlaps()
        {
            var track = new SingingTrack();
            var late = new Note(960, 480, 60);
            var early = new Note(0, 480, 60);
            var covering = new Note(300, 400, 62);
            // The notes are inserted out of order but are still stored by start pos.
            track.NoteList.InsertListItemsInOrder(new List<Note> { late, early });
            track.NoteList.Add(covering);

            Assert.Equal(new[] { early, covering, late }, track.NoteList.ToArray());
            // early spans 0 to 480 and covering spans 300 to 700, so those two overlap. late
            // starts at 960, after 700, so it is not marked.
            Assert.Equal(new[] { true, true, false }, track.NoteList.Select(n => n.Overlaped));

            track.NoteList.Remove(covering);
            // Removing a note recomputes the marks on the notes that remain.
            Assert.All(track.NoteList, n => Assert.False(n.Overlaped));
            // Touching end to start is no overlap.
            track.NoteList.Add(new Note(480, 480, 64));
            Assert.All(track.NoteList, n => Assert.False(n.Overlaped));
        }

        [Fact]
        public void PosAndTimeConvertAcrossATempoChange()
        {
            var model = new AppModel();
            model.TempoList.Add(new SongTempo(1920, 6000));
            // The tempos are added out of order. The value 12000 stands for 120 BPM.
            model.TempoList.Add(new SongTempo(0, 12000));
            var converter = new PosTimeConverter();
            // Reset hands the tempo list to the converter before any conversion.
            converter.Reset(model.ReadOnlyTempoList);

            // A whole note at 120 BPM lasts 2 s, then 480 pos at 60 BPM last 1 s.
            Assert.Equal(2f, converter.GetTime(1920), 4);
            Assert.Equal(3f, converter.GetTime(2400), 4);
            // A pos is cut to whole units, so float error may take one off.
            Assert.InRange(converter.GetPos(3f), 2399f, 2400f);
            // 1 s at 120 BPM is two quarter notes, which is 2 × 480 = 960.
            Assert.InRange(converter.GetPos(1f), 959f, 960f);
        }

        [Fact]
        public void SettingsSavedByOneConfigAreReadByTheNext()
        {
            var first = new AppConfig();
            // Choosing the value that is not already stored makes the read-back prove that a write
            // happened.
            int quantize = first.DefaultQuantizeValue == 16 ? 32 : 16;
            string exportPath = "/songs/" + System.Guid.NewGuid();
            first.DefaultQuantizeValue = quantize;
            first.RecentExportPath = exportPath;

            // A fresh AppConfig reads what the first one's setters stored, with no save call.
            var next = new AppConfig();
            Assert.Equal(quantize, next.DefaultQuantizeValue);
            Assert.Equal(exportPath, next.RecentExportPath);

            // Account settings are written only by Save.
            new AccountConfig { Token = "saved" }.Save();
            var account = new AccountConfig { Token = "t-1" };
            // The unsaved token t-1 has not replaced the saved one.
            Assert.Equal("saved", new AccountConfig().Token);
            account.Save();
            Assert.Equal("t-1", new AccountConfig().Token);
        }

        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        [InlineData(24)]
        [InlineData(32)]
        public void InstrumentWaveLoadsAsFloatSamples(int bits)
        {
            using var folder = new SampleProject();
            var path = folder.PathOf($"backing{bits}.wav");
            // 32-bit uses the IEEE float format, and the other depths are PCM.
            var format = bits == 32 ? WaveFormat.CreateIeeeFloatWaveFormat(22050, 2) : new WaveFormat(22050, bits, 2);
            float[] left = { 0f, 0.5f, -0.5f, -1f }, right = { 0.25f, -0.25f, 0f, 0.75f };
            using (var writer = new WaveFileWriter(path, format))
            {
                for (int i = 0; i < left.Length; i++)
                {
                    if (bits == 8)
                    {
                        // 8-bit samples are unsigned around 128.
                        writer.Write(new[] { (byte)(128 + left[i] * 128), (byte)(128 + right[i] * 128) }, 0, 2);
                    }
                    else
                    {
                        // WriteSample converts each float into the writer's format.
                        writer.WriteSample(left[i]);
                        writer.WriteSample(right[i]);
                    }
                }
            }

            var track = InstrumentTrackExtensions.BuildInstrumentTrack(path);
            // The track name is the file name without its extension.
            Assert.Equal($"backing{bits}", track.Name);
            Assert.Equal(22050, track.SampleRate);
            Assert.Equal(2, track.ChannelCount);
            // SampleCount counts frames per channel, so it is 4 and not the 8 samples written.
            Assert.Equal(4, track.SampleCount);
            for (int i = 0; i < left.Length; i++)
            {
                // The 0.01 tolerance leaves room for rounding in the integer formats.
                Assert.Equal(left[i], track.GetLeftChannelData(i), 0.01f);
                Assert.Equal(right[i], track.GetRightChannelData(i), 0.01f);
            }
            // A missing file gives null instead of throwing.
            Assert.Null(InstrumentTrackExtensions.BuildInstrumentTrack(folder.PathOf("missing.wav")));
        }
    }
}
