using System;
using System.Linq;
using NAudio.Wave;
using SingingTool.Const;
using SingingTool.Model;

namespace SingingTool.Controller.SynthEngine
{
    /// <summary>
    /// One short piano sound per key, indexed as the key's sample file would be (key index plus
    /// UIKeyOffsetToPianoKeyWavIndex). No samples are shipped, so each is a decaying tone at the
    /// key's pitch (key 81, A4 as the keyboard names keys from C-2 at key 0, is 440 Hz).
    /// </summary>
    public static class PianoAudioManager
    {
        private const double ToneSeconds = 0.6;

        private static float[][] _keyBuffers;

        public static void InitAllPianoAudioBuffers()
        {
            int rate = SongMix.SampleRate;
            var buffers = new float[ToolConstValues.PianoKeysInTotal + ToolConstValues.UIKeyOffsetToPianoKeyWavIndex][];
            for (int i = 0; i < buffers.Length; i++)
            {
                double frequency = 440 * Math.Pow(2, (i - ToolConstValues.UIKeyOffsetToPianoKeyWavIndex - 81) / 12.0);
                buffers[i] = new float[(int)(ToneSeconds * rate)];
                for (int s = 0; s < buffers[i].Length; s++)
                {
                    // Fades out over the last 10 ms so that the end does not click.
                    double fade = Math.Min(1, (buffers[i].Length - s) / (0.01 * rate));
                    buffers[i][s] = (float)(0.3 * fade * Math.Exp(-4.0 * s / rate) * Math.Sin(2 * Math.PI * frequency * s / rate));
                }
            }
            _keyBuffers = buffers;
        }

        /// <summary>
        /// Sounds the key on the output device; a key with no sound (-1 among them) is ignored.
        /// </summary>
        public static void PlayKey(int keyIndex)
        {
            float[] buffer = GetKeyBuffer(keyIndex);
            if (buffer == null)
            {
                return;
            }
            var waveOut = new WaveOut { DeviceNumber = PlayControllerMgr.WaveOutDeviceInfo.InUseDeviceId };
            waveOut.PlaybackStopped += (s, e) => waveOut.Dispose();
            waveOut.Init(SongMix.ToProvider(buffer, 0).ToWaveProvider());
            waveOut.Play();
        }

        /// <summary>
        /// Piano play mode: the track's notes, each sounding its key from its start, as 48 kHz mono
        /// samples from position 0.
        /// </summary>
        internal static float[] PlayNotes(ISingingTrack track, PosTimeConverter converter)
        {
            var sounds = track.ReadOnlyNoteList
                .Select(n => (Buffer: GetKeyBuffer(n.KeyIndex), From: (int)(converter.GetTime(n.StartPos) * SongMix.SampleRate)))
                .Where(n => n.Buffer != null).ToList();
            var samples = new float[sounds.Count == 0 ? 0 : sounds.Max(n => n.From + n.Buffer.Length)];
            foreach (var (buffer, from) in sounds)
            {
                for (int s = 0; s < buffer.Length; s++)
                {
                    samples[from + s] += buffer[s];
                }
            }
            return samples;
        }

        private static float[] GetKeyBuffer(int keyIndex)
        {
            int index = keyIndex + ToolConstValues.UIKeyOffsetToPianoKeyWavIndex;
            return index >= 0 && index < _keyBuffers.Length ? _keyBuffers[index] : null;
        }
    }
}
