/*
 * Code-behind for a WPF user control whose constructor does nothing except load its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// GuidancePanel_man.xaml の相互作用ロジック
    /// </summary>
    public partial class GuidancePanel_man : UserControl
    {
        public GuidancePanel_man()
        {
            InitializeComponent();
        }
    }
}
