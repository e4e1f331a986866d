using System;
using System.Windows;
using SingingTool.Controller;

namespace SingingTool.Module.Preferences
{
    /// <summary>
    /// The preferences: each page saves a change as it is made, so the dialog only closes.
    /// </summary>
    public partial class PreferenceSettingDialog : Window
    {
        public PreferenceSettingDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// The periodic backup is restarted with the settings as they are now.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            BackupController.Instance.DoWorkWithBackupConfig();
        }
    }
}
