/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// IntroPanelForEditWin.xaml の相互作用ロジック
    /// </summary>
    public partial class IntroPanelForEditWin : UserControl
    {
        public IntroPanelForEditWin()
        {
            InitializeComponent();
        }
    }
}
