using System.Windows;
using System.Windows.Documents;
using System.Diagnostics;

namespace SingingTool.Module.Feedback
{
    public partial class FeedbackWindow
    {
        /// <summary>
        /// The view model is taken as object and set as DataContext. Bindings resolve by property
        /// name, so any object exposing the bound names works.
        /// </summary>
        public FeedbackWindow(object viewModel)
        {
            InitializeComponent();
            // Owner must be set before the window is shown, or CenterOwner has nothing to centre
            // on.
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DataContext = viewModel;
        }

        private void LinkClick(object sender, RoutedEventArgs e)
        {
            // NavigateUri only holds the target here. The hyperlink does not navigate by itself
            // outside a navigation host, so the URI is opened through the shell (which .NET does
            // only when asked to).
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri) { UseShellExecute = true });
        }

        private void SendClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and becomes its return
            // value.
            DialogResult = true;
        }
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
                
    }
}
