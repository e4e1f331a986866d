/*
 * Code-behind for a WPF user control; its shape and visuals come entirely from the XAML markup.
 */
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// GuidanceTriangle.xaml の相互作用ロジック
    /// </summary>
    public partial class GuidanceTriangle : UserControl
    {
        public GuidanceTriangle()
        {
            InitializeComponent();
        }
    }
}
