/*
 * Runs a loading task from an ICommonLoadingTaskMgr inside a small window centred on the
 * application's main window, starting it once the window has loaded. The task receives a
 * cancellation token source that closing the window cancels, so the cancel button and any other
 * close both stop it. When the task finishes or fails, the window sets its DialogResult, which
 * closes it when it was shown as a dialog, and a failure is also passed back to the task manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SingingTool.Controller;
using SingingTool.Controller.Interface;

namespace SingingTool.Module.Loading
{
    /// <summary>
    /// CommonLoadingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class CommonLoadingDlg : Window
    {
        private ICommonLoadingTaskMgr _taskMgr;
        /// <summary>
        /// Exists only while a task is running; it is nulled after disposal so a later close does
        /// not cancel a disposed source.
        /// </summary>
        private System.Threading.CancellationTokenSource _cts;

        public CommonLoadingDlg(ICommonLoadingTaskMgr taskMgr)
        {
            InitializeComponent();
            this.Owner = App.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Loaded += CommonLoadingDlg_LoadedAsync;
            this.Closing += OnClosing;
            _taskMgr = taskMgr;
        }

        private async void CommonLoadingDlg_LoadedAsync(object sender, RoutedEventArgs e)
        {
            if (_taskMgr != null)
            {
                try
                {
                    _cts = new System.Threading.CancellationTokenSource();
                    await _taskMgr.DoLoadingTaskAsync(_cts);
                }
                catch (OperationCanceledException)
                {
                    // 用户点击了取消按钮
                    return;
                }
                catch (Exception ex)
                {
                    // This is set before the finally block runs, so the true set there leaves a
                    // failed result unchanged.
                    TrySetDialogResult(false);
                    _taskMgr.OnLoadingException(ex);
                    return;
                }
                finally
                {
                    _cts?.Dispose();
                    _cts = null;
                    TrySetDialogResult(true);
                }
            }
        }
        /// <summary>
        /// Keeps only the first result: once DialogResult holds a value, later calls do nothing.
        /// </summary>
        private void TrySetDialogResult(bool result)
        {
            if (DialogResult == null)
            {
                DialogResult = result;
            }
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _cts?.Cancel();
        }

        public void SetHeadImageAndLoadingText(string singerId, string loadingText)         
        {
            // Image lookup failures are swallowed so the loading text below is still set.
            try
            {
                this.singerImg.Source = AISingerController.Instance.GetSingerTrackImageNormal(singerId);
            }
            catch (Exception)
            {
                //防止ONNXRuntime出错导致程序无响应
            }   
            this.label.Content = loadingText;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
