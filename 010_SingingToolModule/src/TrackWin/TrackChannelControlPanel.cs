using System.CodeDom.Compiler;

using System.Windows;
using System.Windows.Controls;


using System.Windows.Media.Effects;
using System.Reflection;

namespace SingingTool.Module.TrackWin {
    /// <summary>
    ///     TrackChannelControlPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TrackChannelControlPanel : UserControl {
        /// <summary>
        /// Only loads the XAML-defined content, which is an empty Grid, so this panel currently
        /// shows nothing and has no behaviour of its own.
        /// </summary>
        public TrackChannelControlPanel() {
            InitializeComponent();
        }
    }
}
