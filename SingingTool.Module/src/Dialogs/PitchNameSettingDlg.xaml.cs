/*
 * Modal dialog that chooses between international and numeric pitch names, and which key index the
 * numeric names start from. The constructor copies the incoming values into the properties and the
 * radio buttons and combo box. OK writes the UI state back into the properties. Cancel leaves them
 * at their constructor values, so callers get the initial settings unless DialogResult is true.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// PitchNameSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class PitchNameSettingDlg
    {
        public bool IsNumerialKeyName { get; set; }
        public int FirstNumerialKeyAtIndex { get; set; }

        public PitchNameSettingDlg(bool isNumerialKeyName,int firstNumerialKeyAtIndex)
        {
            InitializeComponent();

            IsNumerialKeyName = isNumerialKeyName;
            FirstNumerialKeyAtIndex = firstNumerialKeyAtIndex;

            international.IsChecked = !IsNumerialKeyName;
            numerial.IsChecked = IsNumerialKeyName;
            keyNameComboBox.SelectedIndex = FirstNumerialKeyAtIndex;
            UpdateButtons();
        }

        /// <summary>
        /// The combo box applies only to numeric naming, so it is disabled while the international
        /// option is checked.
        /// </summary>
        private void UpdateButtons()
        {
            // IsChecked is bool?, so a null state counts as unchecked and leaves the combo box
            // enabled.
            if (international.IsChecked == true)
            {
                keyNameComboBox.IsEnabled = false;
            }
            else
            {
                keyNameComboBox.IsEnabled = true;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog and makes ShowDialog
            // return this value.
            DialogResult = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Read from the numeric button rather than negating the international one, so a null
            // state on both yields false.
            IsNumerialKeyName = numerial.IsChecked == true;
            FirstNumerialKeyAtIndex = keyNameComboBox.SelectedIndex;
            DialogResult = true;
        }

        private void RadioBtn_Click(object sender, RoutedEventArgs e)
        {
            UpdateButtons();
        }
    }
}
