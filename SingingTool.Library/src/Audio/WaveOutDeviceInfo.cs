/*
 * Takes a snapshot, at construction, of the product names of all WaveOut output devices in device
 * index order. Two snapshots can be compared to tell whether the device set changed. A static
 * probe tries to play a bundled test WAV file on a given device to see whether it can be opened
 * and started.
 */
using NAudio.Wave;
using System.Collections.Generic;

namespace SingingTool.Library.Audio
{
    public class WaveOutDeviceInfo
    {
        /// <summary>
        /// Filled only in the constructor, in device index order.
        /// </summary>
        private List<string> _deviceList = new List<string>();

        public WaveOutDeviceInfo()
        {
            for (int i = 0; i < WaveOut.DeviceCount; i++)
            {
                WaveOutCapabilities caps = WaveOut.GetCapabilities(i);
                _deviceList.Add(caps.ProductName);
            }
            // Defaults to device 0 and is not checked against the list.
            InUseDeviceId = 0;
        }

        public int InUseDeviceId { get; set; }

        /// <summary>
        /// Two snapshots are the same only if their counts match and every name matches at the same
        /// index, so a reordering counts as a change.
        /// </summary>
        public bool CompareDeviceList(WaveOutDeviceInfo other)
        {
            bool same = false;
            if (_deviceList.Count == other._deviceList.Count)
            {
                bool ok = true;
                for (int i = 0; i < _deviceList.Count; i++)
                {
                    if (!_deviceList[i].Equals(other._deviceList[i]))
                    {
                        ok = false;
                        break;

                    }
                }
                same = ok;
            }
            return same;
        }

        public IReadOnlyList<string> WaveOutDeviceList()
        {
            // Hands out the internal list itself, typed as read-only.
            return _deviceList;
        }

        public static bool CheckWaveOutDeviceWorks(int deviceIndex)
        {
            // The test file is expected in an Audio folder next to the executing assembly.
            string currentPluginPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string testFilePath = System.IO.Path.Combine(currentPluginPath, "Audio/" + "TestWaveOut.wav");

            bool ret = true;
            // Any exception from opening the file, Init or Play gives false. True means playback
            // started without throwing, not that sound was heard.
            try
            {
                var reader = new NAudio.Wave.WaveFileReader(testFilePath);
                var outputDevice = new NAudio.Wave.WaveOut { DeviceNumber = deviceIndex };
                outputDevice.Init(reader);
                outputDevice.Play();
            }
            catch(System.Exception)
            {
                ret = false;
            }
            return ret;
        }

    }
}
