using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NAudio.MediaFoundation;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using SingingTool.Controller.SynthEngine;
using SingingTool.Library.Audio;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Play, pause and stop, the output device, and the export of all tracks mixed into one file.
    /// </summary>
    public static class PlayControllerMgr
    {
        /// <summary>
        /// The output devices; InUseDeviceId is the one play uses.
        /// </summary>
        public static WaveOutDeviceInfo WaveOutDeviceInfo { get; } = new WaveOutDeviceInfo();

        /// <summary>
        /// Has the tracks sung where needed, then starts playing from the cursor; it returns once
        /// the sound has started. Cancelling throws OperationCanceledException.
        /// </summary>
        public static Task StartPlayAsync(CancellationTokenSource cts)
        {
            return FastPlayController.Instance.StartAsync(cts.Token);
        }

        /// <summary>
        /// Stops where it is; the next play goes on from there.
        /// </summary>
        public static void Pause()
        {
            FastPlayController.Instance.Halt(false);
        }

        /// <summary>
        /// Stops; the cursor goes back where the play started when the settings say so.
        /// </summary>
        public static void StopPlay()
        {
            FastPlayController.Instance.Halt(FastPlayController.Instance.AppConfig.IsReturnPlayheadToStartPosOnStop);
        }

        /// <summary>
        /// Whether the device in use plays the test sound.
        /// </summary>
        public static bool CheckWaveOutDeviceWorks()
        {
            return WaveOutDeviceInfo.CheckWaveOutDeviceWorks(WaveOutDeviceInfo.InUseDeviceId);
        }

        /// <summary>
        /// The song from the end of the head bar, 16-bit stereo at 44.1 or 48 kHz. A cancelled
        /// export removes what it wrote.
        /// </summary>
        public static async Task<bool> ExportAllTracksInOneWaveFile(string path, bool is48k, CancellationTokenSource cts)
        {
            ISampleProvider song = await PrepareSongAsync(is48k, cts.Token);
            await Task.Run(() => WriteWaveFile(path, song, cts.Token));
            return true;
        }

        /// <summary>
        /// As the wave export, encoded by Windows Media Foundation; false where it has no MP3
        /// encoder.
        /// </summary>
        public static async Task<bool> ExportAllTracksInOneMp3File(string path, bool is48k, CancellationTokenSource cts)
        {
            ISampleProvider song = await PrepareSongAsync(is48k, cts.Token);
            return await Task.Run(() =>
            {
                string wavePath = Path.GetTempFileName();
                try
                {
                    WriteWaveFile(wavePath, song, cts.Token);
                    MediaFoundationApi.Startup();
                    using (var reader = new WaveFileReader(wavePath))
                    {
                        MediaFoundationEncoder.EncodeToMp3(reader, path);
                    }
                    return true;
                }
                catch (Exception e) when (e is InvalidOperationException || e is COMException || e is DllNotFoundException)
                {
                    return false;
                }
                finally
                {
                    File.Delete(wavePath);
                }
            });
        }

        private static async Task<ISampleProvider> PrepareSongAsync(bool is48k, CancellationToken token)
        {
            SongMix mix = await SongMix.PrepareAsync(AppController.Instance.AppModel, PlayMode.Singing, token);
            ISampleProvider song = mix.From(mix.Converter.GetTime(AppModel.GetInvalidHeadBarsLenInPos()));
            return is48k ? song : new WdlResamplingSampleProvider(song, 44100);
        }

        private static void WriteWaveFile(string path, ISampleProvider song, CancellationToken token)
        {
            try
            {
                using (var writer = new WaveFileWriter(path, new WaveFormat(song.WaveFormat.SampleRate, 16, 2)))
                {
                    var buffer = new float[song.WaveFormat.SampleRate * 2];
                    for (int read; (read = song.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        token.ThrowIfCancellationRequested();
                        for (int i = 0; i < read; i++)
                        {
                            buffer[i] = Math.Clamp(buffer[i], -1f, 1f);
                        }
                        writer.WriteSamples(buffer, 0, read);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                File.Delete(path);
                throw;
            }
        }
    }
}
