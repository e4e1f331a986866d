/*
 * WPF user control wrapping a button; a click moves the shared GuidanceController on to its next
 * step.
 */
using SingingTool.Controller;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// IntroNextStepBtn.xaml の相互作用ロジック
    /// </summary>
    public partial class IntroNextStepBtn : UserControl
    {
        public IntroNextStepBtn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every instance forwards to the same static Instance, so this control keeps no state of
        /// its own.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GuidanceController.Instance.NextStep();
        }
    }
}
