/*
 * Click handlers for the caption buttons of a shared window template.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Loading
{
    public partial class LoadingWinStyle : ResourceDictionary
    {
        public LoadingWinStyle()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // TemplatedParent is the window whose template holds the button; the cast throws if
            // the button sits anywhere else.
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            if (window.WindowState == WindowState.Normal)
            {
                window.WindowState = WindowState.Maximized;
            }
            else
            {
                window.WindowState = WindowState.Normal;
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            // Minimizes the application's main window, not the window that holds the button.
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
    }
}
