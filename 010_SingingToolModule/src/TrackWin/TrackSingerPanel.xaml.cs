using System.Windows;
using System.Windows.Controls;
using SingingTool.Controller;

using SingingTool.Library;
using SingingTool.Library.Drawing;
using SingingTool.Model;
using SingingTool.Model.Render;

using SingingTool.Library.form;
using Button = System.Windows.Controls.Button;

namespace SingingTool.Module.TrackWin {
    /// <summary>
    ///     TrackSingerPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TrackSingerPanel : UserControl {
        /// <summary>
        /// The singer-switch button declared in XAML has no click handler wired here, so it
        /// currently does nothing.
        /// </summary>
        public TrackSingerPanel() {
            InitializeComponent();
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
