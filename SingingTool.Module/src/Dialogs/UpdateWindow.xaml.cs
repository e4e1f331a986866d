using System.Diagnostics;
using System.Windows;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// Tells of a newer client and opens its download in the browser; a forced update offers no
    /// way to go on with this version.
    /// </summary>
    public partial class UpdateWindow : Window
    {
        private readonly string _updateUrl;

        public UpdateWindow(bool isForce, string updateUrl)
        {
            InitializeComponent();
            _updateUrl = updateUrl;
            messageText.Text = isForce ? "当前版本已不再可用，请下载新版本后再使用。" : "发现新版本，是否前往下载？";
            laterBtn.Visibility = isForce ? Visibility.Collapsed : Visibility.Visible;
        }

        private void DownloadBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(_updateUrl) { UseShellExecute = true });
            Close();
        }
    }
}
