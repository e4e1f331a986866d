/*
 * Shows the current numbered key-name setting as "1=" followed by the chosen pitch name, but only
 * while the model uses numbered key names. It refreshes on pitch-name and model changes. The
 * button opens a modal dialog seeded with the current values, and the result is applied only when
 * the dialog returns true. The button is disabled while playback is running.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Module.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin
{
    /// <summary>
    /// Interaction logic for PitchNameSettingView.xaml
    /// </summary>
    public partial class PitchNameSettingView : UserControl
    {
        public PitchNameSettingView()
        {
            InitializeComponent();
            // updateView is not called here, so the label keeps its XAML state until the first
            // pitch-name or model event.
            AppController.ChangePitchNameEvent += AppController_ChangePitchNameEvent;
            BaseController.ChangeAppModelEvent += AppController_ChangeAppModelEvent;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
        }

        private void PlayController_ChangePlaybackStatusEvent(object sender, ToolEventArgs e)
        { 
            // Re-evaluated on every playback status change, so changing the setting is only
            // possible while stopped.
            btn.IsEnabled=!AppController.Instance.IsPlaying();
        }

        private void AppController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            updateView();
        }

        private void AppController_ChangePitchNameEvent(object sender, ToolEventArgs e)
        {
            updateView();
        }

        private void updateView()
        {
            IAppModel appModel = AppController.Instance.AppModel;
            if (appModel.IsNumerialKeyName)
            {
                this.bg.Visibility = Visibility.Visible;
                int fistKeyNameSelIndex = appModel.FirstNumerialKeyNameAtIndex;
                // The stored index must lie within PitchNameSelections; otherwise the lookup
                // throws.
                txt.Text = "1=" + ToolConstValues.PitchNameSelections[fistKeyNameSelIndex];
            }
            else
            {
                // Hidden rather than Collapsed, so the label keeps its layout space and nearby
                // controls do not shift.
                this.bg.Visibility = Visibility.Hidden;
            }
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            IAppModel model = AppController.Instance.AppModel;
            var dlg = new PitchNameSettingDlg(model.IsNumerialKeyName, model.FirstNumerialKeyNameAtIndex);
            // Owning the dialog to the main window keeps it centered over and above that window
            // while it is modal.
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            // A null or false result, such as a cancel or a close, leaves the key-name setting
            // unchanged.
            if (dlg.DialogResult.HasValue)
            {
                if (dlg.DialogResult.Value)
                {
                    AppController.Instance.SetKeyNameSetting(dlg.IsNumerialKeyName, dlg.FirstNumerialKeyAtIndex);
                }
            }
        }
    }
}
