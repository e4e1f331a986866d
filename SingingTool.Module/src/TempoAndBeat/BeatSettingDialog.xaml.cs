/*
 * Modal dialog for a time signature's bar index and size, centered on the main window, whose OK
 * button closes it only when the numerator is in range.
 */
using System.Windows;
using SingingTool.Controller;
using SingingTool.Library;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// BeatSettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BeatSettingDialog : Window
    {
        public BeatSettingDialog()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Returns the view model held in the window's resources under BeatData, which callers fill
        /// before ShowDialog and read afterwards.
        /// </summary>
        public BeatSettingViewModel BeatData()
        {
            return Resources["BeatData"] as BeatSettingViewModel;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // An out-of-range numerator shows the allowed range, selects its text for retyping and
            // keeps the dialog open.
            if (!BeatData().BeatX.CheckIsNumValid())
            {
                var beatXData = BeatData().BeatX;
                AlertMgr.AlertOutOfRangeError(beatXData.MinNum.ToString(), beatXData.MaxNum.ToString());
                beatXtxtBox.SelectAllText();
                return;
            }
            this.DialogResult = true;
        }
    }
}
