/*
 * Runs one second of 48 kHz stereo with a single-frame click through ReverbSampleProvider and
 * inspects the samples after the click. It also checks the delay time that SoundEffectUtil gives
 * for each valid preset, in list order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using SingingTool.Library.Audio;
using Xunit;

namespace SingingTool.Tests.Native
{
    public class ReverbTests
    {
        /// <summary>
        /// This is a frame index. In interleaved stereo its left sample sits at ClickFrame * 2 and
        /// its right sample at the next index.
        /// </summary>
        private const int ClickFrame = 5000;

        /// <summary>
        /// Plays one second of stereo silence with a click in both channels through the reverb.
        /// </summary>
        private static float[] PlayClick(ReverbPreset preset)
        {
            // 48000 frames × 2 channels gives 96000 floats.
            var input = new float[48000 * 2];
            input[ClickFrame * 2] = input[ClickFrame * 2 + 1] = 1f;
            var bytes = new byte[input.Length * sizeof(float)];
            Buffer.BlockCopy(input, 0, bytes, 0, bytes.Length);
            var source = new RawSourceWaveStream(new MemoryStream(bytes), WaveFormat.CreateIeeeFloatWaveFormat(48000, 2)).ToSampleProvider();
            // A preset with no entry in PresetToDb gets 0 dB.
            using var reverb = new ReverbSampleProvider(source, preset, ValidReverbPresets.PresetToDb.GetValueOrDefault(preset));
            var output = new float[input.Length];
            // Reads up to 1024 samples at a time, capped at the space left, until Read returns 0.
            for (int offset = 0, read; (read = reverb.Read(output, offset, Math.Min(1024, output.Length - offset))) > 0; offset += read)
            {
            }
            return output;
        }

        [Fact]
        public void HallPresetAddsATailAfterAClickAndNoneAddsNothing()
        {
            var hall = PlayClick(ReverbPreset.LARGEHALL1);
            var tail = hall.Skip(ClickFrame * 2 + 2).ToArray();
            // Even indices are left samples and odd indices are right samples.
            Assert.Contains(tail.Where((s, i) => i % 2 == 0), s => Math.Abs(s) > 1e-3f);
            Assert.Contains(tail.Where((s, i) => i % 2 == 1), s => Math.Abs(s) > 1e-3f);

            var dry = PlayClick(ReverbPreset.NONE);
            // NONE passes the click through at full level.
            Assert.Equal(1f, dry[ClickFrame * 2]);
            Assert.All(dry.Skip(ClickFrame * 2 + 2), s => Assert.Equal(0f, s));
        }

        [Fact]
        public void EachValidPresetGivesItsDelayTime()
        {
            var delays = ValidReverbPresets.Presets.Select(SoundEffectUtil.GetReverbDelayTimeInSec);
            Assert.Equal(new[] { 0f, 1.7f, 1.1f, 1.0f, 1.0f, 0.6f, 0.7f }, delays);
        }
    }
}
