/*
 * Modal dialog that lists MIDI tracks and returns the index of the chosen one. The track list is
 * exposed to the markup as a resource, and the window is centred over the application's main
 * window. OK closes the dialog only when a row is selected; otherwise a message asks the user to
 * pick a track and the dialog stays open.
 */
using System.Windows;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// SelectMidiTrackDlg.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMidiTrackDlg:Window
    {
        public SelectMidiTrackDlg(object midiTrackModelList)
        {
            // Added before InitializeComponent so the "TrackDataSource" resource already exists
            // when the markup loads.
            Resources.Add("TrackDataSource", midiTrackModelList);
            InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedIndex >= 0)
            {
                SelectedTrackIndex = listView.SelectedIndex;
                DialogResult = true;
            }
            else
            {
                System.Windows.MessageBox.Show("请选择一个音轨");
            }
        }

        /// <summary>
        /// Stays 0 unless OK closed the dialog with a selection, so check DialogResult before
        /// reading it.
        /// </summary>
        public int SelectedTrackIndex { get; set; }
    }
}
