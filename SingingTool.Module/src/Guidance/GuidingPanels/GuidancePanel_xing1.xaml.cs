/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// GuidancePanel_xing1.xaml の相互作用ロジック
    /// </summary>
    public partial class GuidancePanel_xing1 : UserControl
    {
        public GuidancePanel_xing1()
        {
            InitializeComponent();
        }
    }
}
