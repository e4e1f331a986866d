using System.Windows;
using System.Windows.Controls;
using SingingTool.Controller;
using SingingTool.Library.UI;
using SingingTool.Model.Sample;

namespace SingingTool.Module.Guidance.Sample
{
    /// <summary>
    /// The samples of SampleDes.json, each with its picture; a click sends SampleClicked with the
    /// sample's project file name to the window that hosts the list.
    /// </summary>
    public partial class SampleListControl : UserControl
    {
        public const string SampleClicked = "SampleClicked";

        public SampleListControl()
        {
            InitializeComponent();
            sampleList.ItemsSource = GuidanceController.Instance.SampleInfoCollection;
        }

        private void Sample_Click(object sender, RoutedEventArgs e)
        {
            var sample = (sender as FrameworkElement).DataContext as SampleInfo;
            ViewSignalMgr.SendSignal(this, SampleClicked, sample.ProjectFileName);
        }
    }
}
