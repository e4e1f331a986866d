/*
 * Feeds 100 frames of the value 440 to WorldVocoder and checks that DoSynth fills the whole wave
 * buffer and reports completion.
 */
using System;
using System.Linq;
using WLWV.Core;
using Xunit;

namespace SingingTool.Tests.Native
{
    public class WorldVocoderTests
    {
        [Fact]
        public void DoSynthFillsTheWaveBufferAndReportsCompletion()
        {
            const int frames = 100;
            var paramBuf = new byte[frames * sizeof(float)];
            // The floats are copied into the byte buffer at 4 bytes each.
            Buffer.BlockCopy(Enumerable.Repeat(440f, frames).ToArray(), 0, paramBuf, 0, paramBuf.Length);
            using var vocoder = new WorldVocoder();
            long sampleCount = vocoder.CalcSampleSize(frames);
            // CalcSampleSize counts samples, so the buffer needs 4 bytes per sample.
            var waveBuf = new byte[sampleCount * sizeof(float)];
            Assert.False(vocoder.IsSynthComplete());

            vocoder.DoSynth(paramBuf, waveBuf, frames, 0);

            Assert.True(vocoder.IsSynthComplete());
            // The valid end is the buffer's last sample.
            Assert.Equal(sampleCount - 1, vocoder.GetValidEndSampleIndex());
            var samples = new float[sampleCount];
            Buffer.BlockCopy(waveBuf, 0, samples, 0, waveBuf.Length);
            // Sound runs from the first frame to the last.
            Assert.Contains(samples.Take(240), s => Math.Abs(s) > 0.1f);
            // The last 240 samples must also hold sound above 0.1.
            Assert.Contains(samples.Skip((int)sampleCount - 240), s => Math.Abs(s) > 0.1f);
        }
    }
}
