/*
 * Adds a reverb effect to an interleaved stereo sample stream by handing gain-scaled left and
 * right copies of each block to a native reverb engine and mixing its output back onto the
 * unmodified samples. The native engine is created once in the constructor and reused by every
 * Read call. The first few thousand frames are faded in from silence.
 */
using System;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace SingingTool.Library.Audio
{
    public class ReverbSampleProvider : ISampleProvider, IDisposable
    {
        private ISampleProvider _source;
        /// <summary>
        /// Native reverb handle created in the constructor, passed to each DoReverb call and
        /// released in Dispose.
        /// </summary>
        private IntPtr _manager;
        /// <summary>
        /// Stereo frames faded so far; it stops advancing once it passes _fadeInFrameCount.
        /// </summary>
        private int _frameIndex;
        private bool _mDisposed;

        [DllImport("SoundEffects", CharSet = CharSet.Unicode, EntryPoint = "InitializeReverbWithPresetIndex")]
        internal static extern IntPtr InitializeReverbWithPresetIndex(int sampleRate, int presetIndex);

        [DllImport("SoundEffects", CharSet = CharSet.Unicode, EntryPoint = "DoReverb")]
        internal static extern void DoReverb(IntPtr manager, IntPtr inputBufLeft, IntPtr inputBufRight, IntPtr outputBuf, int sampleSize);

        public int Decibel { get; set; }

        private int _fadeInFrameCount = 4000;

        public ReverbSampleProvider(ISampleProvider source, ReverbPreset reverbPresetId, int decibel)
        {
            this._source = source;
            this.Decibel = decibel;
            this._manager = InitializeReverbWithPresetIndex(this._source.WaveFormat.SampleRate, (int)reverbPresetId);
        }

        public WaveFormat WaveFormat
        {
            get { return this._source.WaveFormat; }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            int read = this._source.Read(buffer, offset, count);
            // Frames per read: samples come in left/right pairs, so 1024 samples give 512 frames.
            int size = read / 2;
            float[] inputBufL = new float[size];
            float[] inputBufR = new float[size];
            // Converts decibels to linear gain, for example 6 dB gives 10^(6/20) ≈ 1.995 and 0 dB
            // gives 1.
            var gain = (float)Math.Pow(10.0, (double)this.Decibel / 20.0);
            for (int i = 0; i < size; i++)
            {
                // Only the copies sent to the reverb are scaled; buffer keeps the dry signal.
                inputBufL[i] = buffer[offset + i * 2] * gain;
                inputBufR[i] = buffer[offset + i * 2 + 1] * gain;
            }
            // Pinning keeps the arrays at fixed addresses while native code reads and writes them.
            GCHandle handleL = GCHandle.Alloc(inputBufL, GCHandleType.Pinned);
            GCHandle handleR = GCHandle.Alloc(inputBufR, GCHandleType.Pinned);
            float[] outputBuf = new float[read];
            GCHandle handleOut = GCHandle.Alloc(outputBuf, GCHandleType.Pinned);
            try
            {
                IntPtr pInput0 = Marshal.UnsafeAddrOfPinnedArrayElement(inputBufL, 0);
                IntPtr pInput1 = Marshal.UnsafeAddrOfPinnedArrayElement(inputBufR, 0);
                IntPtr pOutput = Marshal.UnsafeAddrOfPinnedArrayElement(outputBuf, 0);
                // The output comes back planar: left in outputBuf[0..size), right in
                // outputBuf[size..2*size).
                ReverbSampleProvider.DoReverb(_manager, pInput0, pInput1, pOutput, size);
            }
            finally
            {
                handleL.Free();
                handleR.Free();
                handleOut.Free();
            }
            for (int i = 0; i < size; i++)
            {
                // The wet reverb signal is added onto the dry samples, not substituted for them.
                buffer[offset + i * 2] += outputBuf[i];
                buffer[offset + i * 2 + 1] += outputBuf[size + i];
            }

            if (_frameIndex <= _fadeInFrameCount)
            {
                for (int i = 0; i < read && _frameIndex <= _fadeInFrameCount; i += 2, _frameIndex++)
                {
                    // Linear ramp over the mixed signal: frame 0 is silent, frame 2000 is at half
                    // level, and frame 4000 is at full level.
                    float rate = (float)_frameIndex / _fadeInFrameCount;
                    buffer[offset + i] *= rate;
                    buffer[offset + i + 1] *= rate;
                }
            }

            return read;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ReverbSampleProvider()
        {
            Dispose(false);
        }

        protected void Dispose(bool disposing)
        {
            // Repeat calls do nothing, so the handle is released only once.
            if (_mDisposed) return;

            // アンマネージリソース開放
            Marshal.FreeHGlobal(_manager);

            _manager = IntPtr.Zero;



            _mDisposed = true;
        }


    }
}
