using System.Windows;
using SingingTool.Controller;
using SingingTool.Controller.SynthEngine;
using SingingTool.Module.Dialogs;
using SingingTool.Module.Loading;

namespace SingingTool.Helper
{
    public static class PlayHelper
    {
        /// <summary>
        /// Plays from the cursor: the loading dialog waits while the tracks are sung and closes once
        /// the sound has started.
        /// </summary>
        public static void DoPlay()
        {
            new PlayLoadingDlg().ShowDialog();
        }

        /// <summary>
        /// Sounds the short piano tone of the UI key; a key with no sound, such as -1, is ignored.
        /// </summary>
        public static void PlayKey(int keyIndex)
        {
            PianoAudioManager.PlayKey(keyIndex);
        }

        /// <summary>
        /// Lets the user pick the output device; the one picked (it has passed the test sound) is
        /// the one play uses from then on.
        /// </summary>
        public static void SetWaveOutDeviceForPlayController()
        {
            var dialog = new AudioDeviceSelectDlg(PlayControllerMgr.WaveOutDeviceInfo) { Owner = Application.Current.MainWindow };
            if (dialog.ShowDialog() == true)
            {
                PlayControllerMgr.WaveOutDeviceInfo.InUseDeviceId = dialog.SelectedDeviceIndex;
            }
        }
    }
}
