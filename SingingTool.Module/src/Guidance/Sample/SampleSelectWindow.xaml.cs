/*
 * Window for picking a sample. When a SampleClicked view signal arrives, the clicked name is kept
 * in SelectedSampleName and the window closes. The property stays null if the window is closed
 * through CloseWinCmd instead.
 */
using SingingTool.Library.UI;
using System;
using System.Windows;
using System.Windows.Input;

namespace SingingTool.Module.Guidance.Sample
{
    /// <summary>
    /// SampleSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SampleSelectWindow : Window, IViewSignalReceiver
    {
        /// <summary>
        /// Static command shared by all instances; running it closes the window without choosing a
        /// sample.
        /// </summary>
        public static RoutedCommand CloseWinCmd = new RoutedCommand();

        public SampleSelectWindow()
        {
            InitializeComponent();
        }

        private void CloseWinCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
            // Marks the routed command as handled so it stops routing any further.
            e.Handled = true;
        }

        public string SelectedSampleName { get; set; }

        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            if (signalName.Equals(SampleListControl.SampleClicked))
            {
                // The as cast yields null when data is not a string, so the name can still be null
                // after a click.
                SelectedSampleName = data as string;
                Close();
            }
            // Returns true for every signal, including the ones it ignores.
            return true;
        }
    }
}
