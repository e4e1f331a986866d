using System;
using System.IO;
using System.Net.Http;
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

        private const string NetworkMessage = "抱歉，网络未连接，无法合成歌声。请检查网络设置，并稍后重试。";

        /// <summary>
        /// Has the tracks sung where needed, then starts playing from the cursor; it returns once
        /// the sound has started. Cancelling throws OperationCanceledException; a singing service
        /// that cannot be reached is told through the warning manager, and play stays stopped.
        /// </summary>
        public static async Task StartPlayAsync(CancellationTokenSource cts)
        {
            try
            {
                await FastPlayController.Instance.StartAsync(cts.Token);
            }
            catch (HttpRequestException)
            {
                ValidationController.WarningMessageMgr?.ShowWarning(NetworkMessage);
            }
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
        public static Task<bool> ExportAllTracksInOneWaveFile(string path, bool is48k, CancellationTokenSource cts)
        {
            return ExportAsync(is48k, cts.Token, song =>
            {
                WriteWaveFile(path, song, cts.Token);
                return true;
            });
        }

        /// <summary>
        /// As the wave export, encoded by Windows Media Foundation; false where it has no MP3
        /// encoder.
        /// </summary>
        public static Task<bool> ExportAllTracksInOneMp3File(string path, bool is48k, CancellationTokenSource cts)
        {
            return ExportAsync(is48k, cts.Token, song =>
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

        /// <summary>
        /// False, with no file, when the singing service cannot be reached or the file cannot be
        /// written.
        /// </summary>
        private static async Task<bool> ExportAsync(bool is48k, CancellationToken token, Func<ISampleProvider, bool> write)
        {
            try
            {
                SongMix mix = await SongMix.PrepareAsync(AppController.Instance.AppModel, PlayMode.Singing, token);
                ISampleProvider song = mix.From(mix.Converter.GetTime(AppModel.GetInvalidHeadBarsLenInPos()));
                return await Task.Run(() => write(is48k ? song : new WdlResamplingSampleProvider(song, 44100)));
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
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
