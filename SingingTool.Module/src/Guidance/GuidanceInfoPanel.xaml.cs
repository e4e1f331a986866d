/*
 * A user control whose button advances the guidance by calling NextStep on the shared
 * GuidanceController instance.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Guidance
{
    /// <summary>
    /// GuidanceInfoPanel.xaml 的交互逻辑
    /// </summary>
    public partial class GuidanceInfoPanel : UserControl
    {
        public GuidanceInfoPanel()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Controller.GuidanceController.Instance.NextStep();
        }
    }
}
