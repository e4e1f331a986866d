using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Module.Singer;

namespace SingingTool.Module.Preferences
{
    /// <summary>
    /// GeneralSetting.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralSetting : UserControl
    {
        public GeneralSetting()
        {
            InitializeComponent();
            DataContext = AppConfig.Default;
            singerComboBox.ItemsSource = AISingerController.Instance.AllSingers.Values;
        }

        /// <summary>
        /// Goes through the controller so the main menu's check mark follows.
        /// </summary>
        private void AIInteractiveCheckBox_Click(object sender, RoutedEventArgs e)
        {
            PreferenceController.Instance.ChangeAIInteractiveSetting(aiInteractiveCheckBox.IsChecked == true);
        }

        /// <summary>
        /// No selection writes an empty id, so the singer is asked for each time.
        /// </summary>
        private void ClearDefaultSingerBtn_Click(object sender, RoutedEventArgs e)
        {
            singerComboBox.SelectedIndex = -1;
        }
    }
}
