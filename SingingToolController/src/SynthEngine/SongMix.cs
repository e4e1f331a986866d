using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using SingingTool.Library.Audio;
using SingingTool.Model;
using SingingTool.Model.Extensions;

namespace SingingTool.Controller.SynthEngine
{
    /// <summary>
    /// What play and export hear: the tracks that are not muted (only the soloed ones when a track
    /// is soloed), each at its volume and pan; the singing tracks sung by the service (or played
    /// on the piano) through their reverb, the accompaniments from their offsets. Mixed as 48 kHz
    /// stereo from any second of the song on.
    /// </summary>
    internal sealed class SongMix
    {
        public const int SampleRate = SynthEngineClient.SampleRate;

        private readonly List<(ISingingTrack Track, float[] Samples)> _voices = new List<(ISingingTrack, float[])>();
        private readonly List<InstrumentTrack> _accompaniments = new List<InstrumentTrack>();

        private SongMix(PosTimeConverter converter)
        {
            Converter = converter;
        }

        /// <summary>
        /// The tempos as they were when the mix was prepared.
        /// </summary>
        public PosTimeConverter Converter { get; }

        /// <summary>
        /// Sings the heard singing tracks that the service has not sung as they are now; the loading
        /// events tell the play dialog while that goes on.
        /// </summary>
        public static async Task<SongMix> PrepareAsync(IAppModel model, PlayMode playMode, CancellationToken token)
        {
            var converter = new PosTimeConverter();
            converter.Reset(model.ReadOnlyTempoList);
            var mix = new SongMix(converter);
            bool anySolo = model.ReadOnlyTrackList.Any(t => t.Solo);
            var heard = model.ReadOnlyTrackList.Where(t => !t.Mute && (!anySolo || t.Solo)).ToList();
            mix._accompaniments.AddRange(heard.OfType<InstrumentTrack>());
            var voices = heard.OfType<ISingingTrack>().ToList();
            if (playMode == PlayMode.Piano)
            {
                mix._voices.AddRange(voices.Select(t => (t, PianoAudioManager.PlayNotes(t, converter))));
                return mix;
            }
            var client = SynthEngineClient.Instance;
            bool loading = voices.Any(t => !client.IsSynthesized(t, model.ReadOnlyTempoList));
            if (loading)
            {
                FastPlayController.Instance.RaiseLoadingStatusChanged(true);
            }
            try
            {
                foreach (var track in voices)
                {
                    mix._voices.Add((track, await client.SynthesizeAsync(track, model.ReadOnlyTempoList, token)));
                }
            }
            finally
            {
                if (loading)
                {
                    FastPlayController.Instance.RaiseLoadingStatusChanged(false);
                }
            }
            return mix;
        }

        public ISampleProvider From(double second)
        {
            var mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 2));
            foreach (var (track, samples) in _voices)
            {
                ISampleProvider voice = new PanningSampleProvider(ToProvider(samples, (int)(second * SampleRate))) { Pan = (float)track.Pan };
                voice = new VolumeSampleProvider(voice) { Volume = (float)track.Volume };
                mixer.AddMixerInput(new ReverbSampleProvider(voice, track.ReverbPreset, track.ReverbDecibel));
            }
            foreach (var track in _accompaniments)
            {
                // A channel of its own, so that play and export never seek each other's.
                OffsetWaveChannel32 channel = InstrumentTrackExtensions.BuildInstrumentTrackOffsetWaveChannel32(track.WaveByteBuf, track.ChannelCount, (int)track.SampleRate);
                if (channel == null)
                {
                    continue;
                }
                channel.Volume = (float)track.Volume;
                channel.Pan = (float)track.Pan;
                channel.StartTime = TimeSpan.FromSeconds(Converter.GetTime(AppModel.GetInvalidHeadBarsLenInPos() + track.OffsetInPos));
                channel.CurrentTime = TimeSpan.FromSeconds(second);
                ISampleProvider music = channel.ToSampleProvider();
                mixer.AddMixerInput(music.WaveFormat.SampleRate == SampleRate ? music : new WdlResamplingSampleProvider(music, SampleRate));
            }
            return mixer;
        }

        /// <summary>
        /// Mono samples at 48 kHz from the given one on.
        /// </summary>
        internal static ISampleProvider ToProvider(float[] samples, int from)
        {
            from = Math.Min(from, samples.Length);
            var bytes = new byte[(samples.Length - from) * sizeof(float)];
            Buffer.BlockCopy(samples, from * sizeof(float), bytes, 0, bytes.Length);
            return new RawSourceWaveStream(bytes, 0, bytes.Length, WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 1)).ToSampleProvider();
        }
    }
}
