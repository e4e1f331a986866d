using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using SingingTool.Library;
using SingingTool.Const;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// AboutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The version string is joined by concatenation; Format only returns it unchanged.
            versionText.Text = string.Format("版本：" + ToolConstValues.ClientVersion);
        }

        private void LinkClick(object sender, RoutedEventArgs e)
        {
            // Opens the hyperlink's address through the shell, so the default browser handles it;
            // .NET uses the shell only when asked to.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri) { UseShellExecute = true });
        }
    }
}
