/*
 * Shows a modal dialog that lets the user pick an audio output device and reports the choice in
 * SelectedDeviceIndex. The constructor adds the device list to the window resources before
 * InitializeComponent, so the list is in place when the markup loads. It also stores the in-use
 * device id, which the Loaded handler later applies to the combo box. OK closes the dialog with a
 * true result only if the chosen device passes a playback check.
 */
using SingingTool.Library.Audio;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// AudioDeviceSelectDlg.xaml 的交互逻辑
    /// </summary>
    public partial class AudioDeviceSelectDlg : Window
    {
        public int SelectedDeviceIndex = 0;
        public AudioDeviceSelectDlg(WaveOutDeviceInfo waveOutDeviceInfo)
        {
            this.Resources.Add("DeviceNameSource", waveOutDeviceInfo.WaveOutDeviceList());
            SelectedDeviceIndex = waveOutDeviceInfo.InUseDeviceId;

            InitializeComponent();

            Loaded += AudioDeviceSelectDlg_Loaded;
        }

        private void AudioDeviceSelectDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The selection is applied in Loaded rather than in the constructor, so it is set
            // after the combo box exists and its items are loaded.
            deviceComboBox.SelectedIndex = SelectedDeviceIndex;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedDeviceIndex = deviceComboBox.SelectedIndex;
            if (WaveOutDeviceInfo.CheckWaveOutDeviceWorks(SelectedDeviceIndex))
            {
                DialogResult = true;
            }
            else
            {
                // A failed check leaves DialogResult unset, so the dialog stays open for another
                // choice.
                MessageBox.Show("音频输出设备 " + deviceComboBox.Text + " 无法正常播放音频,请使用其他设备。", "", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
