using System.CodeDom.Compiler;

using System.Windows;
using System.Windows.Controls;


using System.Windows.Media.Effects;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SingingTool.Controller;
using SingingTool.Library;

namespace SingingTool.Module.TrackWin {
    /// <summary>
    ///     TrackChannelControlPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TrackChannelControlPanel : UserControl {
        /// <summary>
        /// One row of the track list: name, mute, solo, volume, pan and, for a singing track, the
        /// singer panel. Its height follows the track rows' height at the current zoom.
        /// </summary>
        public TrackChannelControlPanel() {
            InitializeComponent();
            Loaded += (sender, e) => {
                UpdateHeight();
                TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTrackWinZoomEvent;
            };
            Unloaded += (sender, e) => TrackWinController.ChangeTrackWinZoomEvent -= TrackWinController_ChangeTrackWinZoomEvent;
        }

        private void TrackWinController_ChangeTrackWinZoomEvent(object sender, ToolEventArgs e) {
            UpdateHeight();
        }

        private void UpdateHeight() {
            Height = TrackWinController.Instance.TrackWinScrollZoomInfoProvider.CurrentVerticalPixPerUnit();
        }

        private void Slider_Commit(object sender, RoutedEventArgs e) {
            BindingOperations.GetBindingExpression((Slider)sender, RangeBase.ValueProperty)?.UpdateSource();
        }
    }
}
