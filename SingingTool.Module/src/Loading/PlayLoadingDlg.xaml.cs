/*
 * Modal dialog shown while playback is prepared. It centres on the main window, subscribes to the
 * static loading-status event, and cycles three status texts every two seconds while the Loaded
 * handler awaits StartPlayAsync. Closing unsubscribes, stops the timer and cancels the awaited
 * start; otherwise the dialog closes itself with DialogResult true when the start ends.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SingingTool.Library;
using SingingTool.Controller;
using System;

namespace SingingTool.Module.Loading
{
    public partial class PlayLoadingDlg : Window
    {
        private IList<string> _loadingTextList = new List<string>()
        {
            "歌手准备就绪……（1/3）" , 
            "熟悉乐谱和歌词……（2/3）" , 
            "正在云端运算并合成歌声，请稍等……（3/3）"
        };

		private int _cycleTimes;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
		private CancellationTokenSource _cts;
		private bool _isClosing;


		public PlayLoadingDlg()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The subscription is on a static event, so the Closing handler removes it to keep the
            // publisher from holding this dialog.
            FastPlayController.LoadingStatusChangedEvent += PlayController_LoadingStatusChangedEvent;

            try
            {
                // Any failure, such as no active singing track, leaves the singer image unset
                // rather than stopping the dialog.
                var singerId = AppController.Instance.GetActiveSingingTrack().AISingerId;
                singerImg.Source = AISingerController.Instance.GetSingerTrackImageNormal(singerId);
            }
            catch (Exception)
            {
            }

            label.Content = _loadingTextList[0];

            _timer.Interval = TimeSpan.FromSeconds(2);
            _timer.Tick += LoadingTimer_Tick;
            _timer.Start();

            Loaded += PlayLoadingDlg_Loaded;

            Closing += PlayLoadingDlg_Closing;
        }

        private async void PlayLoadingDlg_Loaded(object sender , RoutedEventArgs e)
		{
			try
			{
				_cts = new CancellationTokenSource();

				await PlayControllerMgr.StartPlayAsync(_cts);
			}
			catch (OperationCanceledException)
			{
			}
			finally
			{
				_cts?.Dispose();
				_cts = null;

                // The finally block runs whether playback finished, failed or was cancelled. An
                // already assigned DialogResult is kept, and a closing dialog is left alone; otherwise
                // true closes the dialog.
                if (!_isClosing && !DialogResult.HasValue)
                {
                    DialogResult = true;
                }
			}
		}

		private void PlayLoadingDlg_Closing(object sender, CancelEventArgs e)
		{
            // Set first so the Loaded handler's finally block does not assign DialogResult on a
            // closing window.
            _isClosing = true;
            FastPlayController.LoadingStatusChangedEvent -= PlayController_LoadingStatusChangedEvent;

            _timer.Stop();

            _cts?.Cancel();
		}

        private void PlayController_LoadingStatusChangedEvent(object sender, ToolEventArgs e)
        {
            // Param must be a bool or the cast throws; false stops the text cycle, leaving the
            // current text in place.
            var isStartSing = (bool)e.Param;
            if (!isStartSing)
            {
                _timer.Stop();
            }
        }

        private bool IsFinishedAllLoadingText()
        {
            return _cycleTimes >= _loadingTextList.Count;
        }

        private void LoadingTimer_Tick(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    _cycleTimes++;

                    // Ticks at 2 and 4 seconds show texts 1 and 2; later ticks only increment the
                    // counter until the timer is stopped.
                    if (!IsFinishedAllLoadingText())
                    {
                        label.Content = _loadingTextList[_cycleTimes];
                    }
                }));
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
