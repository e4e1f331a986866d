using System.Windows;
using SingingTool.Library;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// Position and value of a tempo; the caller fills TempoData() before ShowDialog and reads it
    /// when the result is true.
    /// </summary>
    public partial class TempoSettingDlg : Window
    {
        public TempoSettingDlg()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public TempoDataForDlg TempoData()
        {
            return Resources["TempoData"] as TempoDataForDlg;
        }

        /// <summary>
        /// The position is pulled into range; a tempo out of range keeps the dialog open.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            TempoDataForDlg data = TempoData();
            data.BarNum.DoRestrict();
            data.BeatNum.DoRestrict();
            data.PosIndex.DoRestrict();
            if (!data.TempoValue.CheckIsNumValid())
            {
                AlertMgr.AlertOutOfRangeError(data.TempoValue.MinNum.ToString(), data.TempoValue.MaxNum.ToString());
                tempoTxtBox.SelectAllText();
                return;
            }
            DialogResult = true;
        }
    }
}
