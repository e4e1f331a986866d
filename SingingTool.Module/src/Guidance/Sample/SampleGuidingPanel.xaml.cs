using System.Windows;
using System.Windows.Controls;
using SingingTool.Controller;

namespace SingingTool.Module.Guidance.Sample
{
    /// <summary>
    /// The explanation of one skill of a sample, with buttons to the skills before and after it.
    /// </summary>
    public partial class SampleGuidingPanel : UserControl
    {
        public SampleGuidingPanel()
        {
            InitializeComponent();
        }

        public string TitleText
        {
            get => titleText.Text;
            set => titleText.Text = value;
        }

        public string ContentText
        {
            get => contentText.Text;
            set => contentText.Text = value;
        }

        /// <summary>
        /// Such as "2/5".
        /// </summary>
        public string StepNumString
        {
            get => stepNumText.Text;
            set => stepNumText.Text = value;
        }

        /// <summary>
        /// These only enable or disable the buttons; GuidanceController decides which step comes
        /// next.
        /// </summary>
        public bool CanMoveLeft
        {
            get => prevBtn.IsEnabled;
            set => prevBtn.IsEnabled = value;
        }

        public bool CanMoveRight
        {
            get => nextBtn.IsEnabled;
            set => nextBtn.IsEnabled = value;
        }

        /// <summary>
        /// The buttons only forward to GuidanceController, which sets this panel's texts and button
        /// states.
        /// </summary>
        private void Prev_Click(object sender, RoutedEventArgs e)
        {
            GuidanceController.Instance.PrevStep();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            GuidanceController.Instance.NextStep();
        }

        /// <summary>
        /// Ends the whole guiding, not just this step.
        /// </summary>
        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            GuidanceController.Instance.StopGuiding();
        }
    }
}
