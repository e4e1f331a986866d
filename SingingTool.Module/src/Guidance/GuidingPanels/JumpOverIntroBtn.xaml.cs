/*
 * WPF user control wrapping a button; a click tells the shared GuidanceController to skip the
 * intro.
 */
using SingingTool.Controller;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Guidance.GuidingPanels
{
    /// <summary>
    /// JumpOverIntroBtn.xaml の相互作用ロジック
    /// </summary>
    public partial class JumpOverIntroBtn : UserControl
    {
        public JumpOverIntroBtn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every instance forwards to the same static Instance, so this control keeps no state of
        /// its own.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            GuidanceController.Instance.JumpOverIntro();
        }
    }
}
