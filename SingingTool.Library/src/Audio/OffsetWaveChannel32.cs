/*
 * Plays a wave stream as if it began StartTime into a timeline, emitting silent bytes until that
 * offset and then the stream's audio through an inner WaveChannel32. Position counts bytes on that
 * shifted timeline. Setting Position re-maps the inner stream's position, and StartTime re-runs
 * that mapping. One lock covers the position fields and the inner stream across the setters and
 * Read, so seeking and reading do not interleave.
 */
using NAudio.Wave;
using System;

namespace SingingTool.Library.Audio
{
    /// <summary>
    /// An offsetable class to read from channel
    /// </summary>
    public class OffsetWaveChannel32 : IWaveProvider
    {
        /// <summary>
        /// Shared by StartTime, Position and Read so that position, audioStartPosition and the
        /// inner stream position change together.
        /// </summary>
        private readonly object lockObject = new object();
        private WaveChannel32 waveChannel32;
        private long audioStartPosition;
        private TimeSpan startTime;
        /// <summary>
        /// Virtual byte position that includes the silent lead-in, not the inner stream's own
        /// position.
        /// </summary>
        private long position;

        public OffsetWaveChannel32(WaveStream sourceStream)
        {
            // With padding off, the inner reader returns fewer bytes at its end instead of endless
            // silence, so Read's count drops to zero once the audio is used up.
            this.waveChannel32 = new WaveChannel32(sourceStream) { PadWithZeroes = false };
            this.position = 0;
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set
            {
                lock (this.lockObject)
                {
                    startTime = value;
                    // Seconds times sample rate times 8 bytes per frame (stereo 32-bit float from
                    // WaveChannel32): 0.5 s at 44100 Hz gives 22050 frames, which is 176400 bytes.
                    audioStartPosition = (long)(startTime.TotalSeconds * waveChannel32.WaveFormat.SampleRate) * 8;
                    // Reassigns the current position so the inner stream is re-mapped against the
                    // new offset.
                    Position = Position;
                }
            }
        }

        public int BlockAlign
        {
            get { return waveChannel32.BlockAlign; }
        }

        public long Position
        {
            get { return position; }
            set
            {
                lock (this.lockObject)
                {
                    // Rounds down to a whole frame: with BlockAlign 8, 13 becomes 8.
                    value -= (value % BlockAlign);

                    // Before the offset, the inner stream is parked at its start so the audio
                    // begins from zero once the silence has been read.
                    if (value < audioStartPosition)
                    {
                        waveChannel32.Position = 0;
                    }
                    else
                    {
                        waveChannel32.Position = value - audioStartPosition;
                    }

                    this.position = value;
                }
            }
        }

        public float Volume
        {
            get { return waveChannel32.Volume; }
            set { waveChannel32.Volume = value; }
        }

        public float Pan
        {
            get { return waveChannel32.Pan; }
            set { waveChannel32.Pan = value; }
        }

        public TimeSpan CurrentTime
        {
            // Uses the same seconds-to-bytes conversion as StartTime. This property is write-only.
            set { Position = (long)(value.TotalSeconds * waveChannel32.WaveFormat.SampleRate) * 8; }
        }

        public WaveFormat WaveFormat
        {
            get { return waveChannel32.WaveFormat; }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (this.lockObject)
            {
                int bytesRead = 0;
                if (this.position < audioStartPosition)
                {
                    // Zero-fills only up to the offset, capped by count: with the offset at 1000,
                    // position 600 and count 1024, this writes 400 zeros, and the same call then
                    // reads up to 624 audio bytes.
                    bytesRead = (int)Math.Min(count, audioStartPosition - this.position);
                    for (int n = 0; n < bytesRead; n++)
                    {
                        buffer[n + offset] = 0;
                    }
                    this.position += bytesRead;
                }

                // Audio is read only while the virtual position is before offset plus stream
                // length. Past that point, Read returns 0.
                if (bytesRead < count && this.position < waveChannel32.Length + audioStartPosition)
                {
                    // The request is limited to the room left in the caller's buffer and to the
                    // inner stream length.
                    int toRead = (int)Math.Min(count - bytesRead, waveChannel32.Length);
                    int readerByes = waveChannel32.Read(buffer, bytesRead + offset, toRead);
                    bytesRead += readerByes;
                    this.position += readerByes;
                }
                return bytesRead;
            }
        }

        /// <summary>
        /// Disposes the inner channel once and nulls it, so a repeated call does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.waveChannel32 != null)
                {
                    this.waveChannel32.Dispose();
                    this.waveChannel32 = null;
                }
            }
        }
    }
}
