/*
 * A dialog centred over the application's main window; OK sets DialogResult to true and Cancel
 * sets it to false, which closes the window when it was opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Guidance
{
    /// <summary>
    /// EnterGuidanceDlg.xaml 的交互逻辑
    /// </summary>
    public partial class EnterGuidanceDlg : Window
    {
        public EnterGuidanceDlg()
        {
            InitializeComponent();
            // Owner is set before the window is shown so that CenterOwner has a window to centre
            // on.
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
