using System.Windows;
using System.Windows.Controls;
using SingingTool.Controller;

using SingingTool.Controller.ViewModel;
using SingingTool.Library;
using SingingTool.Model;

using Button = System.Windows.Controls.Button;

namespace SingingTool.Module.TrackWin {
    /// <summary>
    ///     TrackSingerPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TrackSingerPanel : UserControl {
        /// <summary>
        /// Sits in a track list row; its DataContext is the row's TrackChannelViewModel.
        /// </summary>
        public TrackSingerPanel() {
            InitializeComponent();
        }

        private void switchSingerButton_Click(object sender, RoutedEventArgs e) {
            (DataContext as TrackChannelViewModel)?.SwitchSinger();
        }

        /// <summary>
        /// 打开或者关闭AI交互的配置菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Click_OpenOrCloseAiInteractive(object sender , RoutedEventArgs e) {
            // The same handler runs on every click, so each click toggles the shared preference
            // rather than setting a fixed value; the menu item shows no checked state.
            PreferenceController.Instance.SwitchAIInteractiveSetting();
        }
    }
}
