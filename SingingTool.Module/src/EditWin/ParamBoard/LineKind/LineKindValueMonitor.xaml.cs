/*
 * A user control that loads its XAML layout and exposes an IsPreviewMode flag as a plain
 * auto-property without change notification.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    /// <summary>
    /// LineKindValueMonitor.xaml 的交互逻辑
    /// </summary>
    public partial class LineKindValueMonitor : UserControl
    {
        /// <summary>
        /// 是否试听模式
        /// </summary>
        public bool IsPreviewMode { get; set; }

        public LineKindValueMonitor()
        {
            InitializeComponent();
        }
    }
}
