/*
 * Code-behind for a WPF user control; all of its visuals and layout come from the XAML.
 */
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// IntroPanelForToolPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class IntroPanelForToolPanel : UserControl
    {
        public IntroPanelForToolPanel()
        {
            InitializeComponent();
        }
    }
}
