// Stand-in for NAudio's WaveOut class (package NAudio.WinForms, not served): the members that the
// project calls. On Windows it hands on to NAudio.WinMM's WaveOutEvent; where no audio device
// exists it plays into nothing, pulling the samples at their real rate, and raises PlaybackStopped
// at their end or on Dispose.
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut : IDisposable
    {
        private IWaveProvider _provider;
        private WaveOutEvent _device;
        private volatile bool _stopping;
        private long _playedBytes;

        public static int DeviceCount => OperatingSystem.IsWindows() ? WaveInterop.waveOutGetNumDevs() : 0;

        /// <summary>
        /// The samples that were played where there is no device, as they reach the (missing)
        /// speaker; the sender is the WaveOut that played them. The buffer is reused afterwards.
        /// </summary>
        public static event EventHandler<WaveInEventArgs> PlayedIntoNothing;

        public static WaveOutCapabilities GetCapabilities(int devNumber)
        {
            var caps = new WaveOutCapabilities();
            int structSize = System.Runtime.InteropServices.Marshal.SizeOf(caps);
            MmException.Try(WaveInterop.waveOutGetDevCaps((IntPtr)devNumber, out caps, structSize), "waveOutGetDevCaps");
            return caps;
        }

        public int DeviceNumber { get; set; }

        public WaveFormat OutputWaveFormat => _provider.WaveFormat;

        public event EventHandler<StoppedEventArgs> PlaybackStopped;

        public void Init(IWaveProvider waveProvider)
        {
            _provider = waveProvider;
            if (DeviceCount > 0)
            {
                _device = new WaveOutEvent { DeviceNumber = DeviceNumber };
                _device.PlaybackStopped += (s, e) => PlaybackStopped?.Invoke(this, e);
                _device.Init(waveProvider);
            }
        }

        public void Play()
        {
            if (_device != null)
            {
                _device.Play();
                return;
            }
            new Thread(PlayIntoNothing) { IsBackground = true }.Start();
        }

        private void Stop()
        {
            _stopping = true;
            _device?.Stop();
        }

        /// <summary>
        /// Bytes of the provider played so far.
        /// </summary>
        public long GetPosition()
        {
            return _device != null ? _device.GetPosition() : Interlocked.Read(ref _playedBytes);
        }

        public void Dispose()
        {
            Stop();
            _device?.Dispose();
        }

        private void PlayIntoNothing()
        {
            // Reads a twentieth of a second at a time and waits as long as it would sound.
            var format = _provider.WaveFormat;
            var buffer = new byte[Math.Max(format.AverageBytesPerSecond / 20 / format.BlockAlign, 1) * format.BlockAlign];
            int read;
            while (!_stopping && (read = _provider.Read(buffer, 0, buffer.Length)) > 0)
            {
                PlayedIntoNothing?.Invoke(this, new WaveInEventArgs(buffer, read));
                Thread.Sleep(TimeSpan.FromSeconds((double)read / format.AverageBytesPerSecond));
                Interlocked.Add(ref _playedBytes, read);
            }
            PlaybackStopped?.Invoke(this, new StoppedEventArgs());
        }
    }
}
