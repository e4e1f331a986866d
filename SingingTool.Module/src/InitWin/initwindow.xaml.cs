/*
 * Start window that shows either a recent-files pane or a samples pane and stores the user's
 * choice in its view model. The constructor links the view model back to the window, binds it and
 * draws the first pane. A sample click arrives as a view signal, which records the action and
 * sample name and closes the window, so the choice is read from the view model afterwards.
 */
using SingingTool.Helper;
using SingingTool.Library.UI;
using SingingTool.Module.Guidance.Sample;
using SingingTool.Controller;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Const;

namespace SingingTool.Module.InitWin
{
	public partial class InitWindow : Window, IViewSignalReceiver
	{
		/// <summary>
		/// CloseWinCmd_Executed closes the window and marks the command handled so it routes no
		/// further.
		/// </summary>
		public static RoutedCommand CloseWinCmd = new RoutedCommand();
        private ShowContectType _contentType;


        public InitWindow(InitWinViewModel viewModel)
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            //显示版本号
            versionText.Text = "版本 " + ToolConstValues.ClientVersion;

			viewModel.InitWin = this;
			DataContext = viewModel;
            ViewModel = viewModel;

            // _contentType still holds its enum default here, so the first draw shows whichever
            // pane matches that value, or neither.
            UpdateShowContect();

			Loaded += InitWindow_Loaded;
		}

		private void InitWindow_Loaded(object sender, RoutedEventArgs e)
		{
			LogController.Instance.LogEnterStartPage();
		}

        private InitWinViewModel ViewModel { get; set; }

        #region 事件

        private void CloseWinCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Both buttons are reset and both grids hidden first, so at most one pane is visible
        /// afterwards; the Tag strings carry each button's selected state.
        /// </summary>
        private void UpdateShowContect()
        {
            recentFilesSelectBtn.Tag = "Unselected";
            samplesSelectBtn.Tag = "Unselected";

            recentFilesGrid.Visibility = Visibility.Hidden;
            samplesGrid.Visibility = Visibility.Hidden;

            switch (_contentType)
            {
                case ShowContectType.RecentFiles:
                    {
                        recentFilesSelectBtn.Tag = "Selected";
                        recentFilesGrid.Visibility = Visibility.Visible;
                        break;
                    }
                case ShowContectType.Samples:
                    {
                        samplesSelectBtn.Tag = "Selected";
                        samplesGrid.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        private void recentFilesSelectBtn_Click(object sender, RoutedEventArgs e)
        {
            _contentType = ShowContectType.RecentFiles;
            UpdateShowContect();
        }

        private void samplesSelectBtn_Click(object sender, RoutedEventArgs e)
        {
            _contentType = ShowContectType.Samples;
            UpdateShowContect();
        }

		/// <summary>
		/// Returns true for every signal; data that is not a string leaves SelectedSampleName null.
		/// </summary>
		public bool HandleViewSignal(string signalName, object sender, object data)
		{
            if (signalName.Equals(SampleListControl.SampleClicked))
            {
                ViewModel.Action = InitWinAction.OpenSampleProject;

                ViewModel.SelectedSampleName = data as string;

                Close();
            }

			return true;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			LogController.Instance.LogEnterRecentEvent_fromStartPage();
			RecentEventHelper.OpenRecentEventUrl();
		}
	}
}
