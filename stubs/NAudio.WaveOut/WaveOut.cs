// Stand-in for NAudio's WaveOut class (package NAudio.WinForms, not served): the members that the
// project calls. On Windows it hands on to NAudio.WinMM's WaveOutEvent; where no audio device
// exists it plays into nothing, pulling the samples at their real rate.
using System;
using System.Threading;

namespace NAudio.Wave
{
    public class WaveOut
    {
        private IWaveProvider _provider;
        private WaveOutEvent _device;

        public static int DeviceCount => OperatingSystem.IsWindows() ? WaveInterop.waveOutGetNumDevs() : 0;

        public static WaveOutCapabilities GetCapabilities(int devNumber)
        {
            var caps = new WaveOutCapabilities();
            int structSize = System.Runtime.InteropServices.Marshal.SizeOf(caps);
            MmException.Try(WaveInterop.waveOutGetDevCaps((IntPtr)devNumber, out caps, structSize), "waveOutGetDevCaps");
            return caps;
        }

        public int DeviceNumber { get; set; }

        public void Init(IWaveProvider waveProvider)
        {
            _provider = waveProvider;
            if (DeviceCount > 0)
            {
                _device = new WaveOutEvent { DeviceNumber = DeviceNumber };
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
            var provider = _provider;
            new Thread(() => PlayIntoNothing(provider)) { IsBackground = true }.Start();
        }

        private static void PlayIntoNothing(IWaveProvider provider)
        {
            // Reads a tenth of a second at a time and waits as long as it would sound.
            var buffer = new byte[Math.Max(provider.WaveFormat.AverageBytesPerSecond / 10, provider.WaveFormat.BlockAlign)];
            while (provider.Read(buffer, 0, buffer.Length) > 0)
            {
                Thread.Sleep(100);
            }
        }
    }
}
