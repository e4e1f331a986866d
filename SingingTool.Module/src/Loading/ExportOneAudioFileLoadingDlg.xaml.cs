/*
 * Modal progress dialog for exporting all tracks into one audio file. A two-second timer steps
 * through four status texts while the Loaded handler runs the export; the result is shown only
 * once both the export has ended and every text has been shown, except that a failure is shown at
 * once. Closing the window stops the timer and cancels the running export through the shared token
 * source.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SingingTool.Controller;
using System;
using System.IO;

namespace SingingTool.Module.Loading
{
    public partial class ExportOneAudioFileLoadingDlg : Window
    {
		private enum WorkState
		{
			Loading,
			Canceled,
			Succeeded,
			Failed
		}

		private int _cycleTimes ;
        private IList<string> _loadingTextList = new List<string>()
        {
            "录音环境准备就绪……(1/4)" , 
            "歌手试唱开嗓……(2/4)" , 
            "调整情绪状态……(3/4)" , 
            "正式录音并后期制作，约30秒后完成……(4/4)"
        };
		private string _successText = "导出成功";
		private string _failText = "导出失败，请稍后再试";
		private readonly DispatcherTimer _timer = new DispatcherTimer();
		private WorkState _workState = WorkState.Loading;
		private CancellationTokenSource _cts;
        private ExportAudioFileType _fileType;

		public ExportOneAudioFileLoadingDlg(string filePath,ExportAudioFileType type)
        {
            InitializeComponent();

            ExportFilePath = filePath;
            Title = "导出" + Path.GetFileName(filePath);
            _fileType = type;

            var track = AppController.Instance.GetActiveSingingTrack();
            if (track != null)
            {
                var singerId = track.AISingerId;
                singerImg.Source = AISingerController.Instance.GetSingerTrackImageNormal(singerId);
            }

            // Text 0 shows at once; ticks at 2, 4 and 6 seconds show texts 1 to 3.
            label.Content = _loadingTextList[0];

            _timer.Interval = TimeSpan.FromSeconds(2);
            _timer.Tick += LoadingTimer_Tick;
            _timer.Start();

            Loaded += ExportOneAudioFileLoadingDlg_Loaded;

            Closing += ExportOneAudioFileLoadingDlg_Closing;
        }

		private void ExportOneAudioFileLoadingDlg_Closing(object sender, CancelEventArgs e)
		{
			_timer.Stop();
			_cts?.Cancel();
		}

		#region Data

        private string ExportFilePath { get; set; }

		#endregion

		#region Execute

		private bool IsFinishedAllLoadingText()
		{
			// True from the fourth tick on, since _cycleTimes then equals the list count of 4.
			return _cycleTimes >= _loadingTextList.Count;
		}

		private void LoadingTimer_Tick(object sender, EventArgs e)
		{
			Dispatcher.BeginInvoke(
				new Action(() =>
				{
					_cycleTimes++;

					// If the export is still running here, the timer stops and the Loaded handler
					// calls FinishWork when the export ends.
					if (IsFinishedAllLoadingText())
					{
						// 完成所有流程后，若工作已经结束，收尾。

						if (_workState != WorkState.Loading)
						{
							FinishWork();
						}

						_timer.Stop();

						return;
					}

					label.Content = _loadingTextList[_cycleTimes];
				}));
		}

		private void FinishWork()
		{
			spinImg.Visibility = Visibility.Hidden;
			finishImg.Visibility = Visibility.Visible;

			cancelBtn.Visibility = Visibility.Hidden;
			okBtn.Visibility = Visibility.Visible;

			// Loading keeps the last status text; only the icons and buttons change.
			if (_workState == WorkState.Succeeded)
			{
				label.Content = _successText;
			}
			else if (_workState == WorkState.Failed)
			{
				label.Content = _failText;
			}
		}

		#endregion


		#region Event

		/// <summary>
		/// Each of the four file types maps to one export call, with the bool choosing the 48 kHz
		/// variant; any other type leaves success false and is shown as a failure.
		/// </summary>
		private async void ExportOneAudioFileLoadingDlg_Loaded(object sender, RoutedEventArgs e)
		{
            bool success = false;

            try
            {
				_cts = new CancellationTokenSource();

                if (_fileType == ExportAudioFileType.Wave)
                {
                    success = await PlayControllerMgr.ExportAllTracksInOneWaveFile(ExportFilePath, false, _cts);
                }
                else if (_fileType == ExportAudioFileType.Wave48kHz)
                {
                    success = await PlayControllerMgr.ExportAllTracksInOneWaveFile(ExportFilePath, true, _cts);
                }
				else if (_fileType == ExportAudioFileType.Mp3)
				{
                    success = await PlayControllerMgr.ExportAllTracksInOneMp3File(ExportFilePath, false, _cts);
				}
				else if (_fileType == ExportAudioFileType.Mp348kHz)
				{
                    success = await PlayControllerMgr.ExportAllTracksInOneMp3File(ExportFilePath, true, _cts);
				}
            }
			catch (OperationCanceledException)
			{
				success = false;
			}
			finally
			{
				_cts?.Dispose();
				_cts = null;

				// Failure ends the progress at once; success waits for the texts unless they are
				// already done, in which case the timer has stopped and nothing else would finish.
				if (!success)
				{
					_timer.Stop();
					_workState = WorkState.Failed;
					FinishWork();
				}
				else
				{
					_workState = WorkState.Succeeded;
					if (IsFinishedAllLoadingText())
					{
						FinishWork();
					}
				}
			} 
		}

		private void cancelBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Assigning DialogResult also closes the modal dialog, returning true only after a
		/// successful export.
		/// </summary>
		private void okBtn_Click(object sender, RoutedEventArgs e)
		{
			if (_workState == WorkState.Succeeded)
			{
				DialogResult = true;
			}
			else
			{
				DialogResult = false;
			}
		}

		#endregion
	}
}
