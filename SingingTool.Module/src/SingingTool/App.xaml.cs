/*
 * Starts the application and handles crashes. OnStartup sets up logging and the crash handlers,
 * shows a wait cursor and takes the first .svip argument as the project path for AppController. It
 * then fills the audio buffers and hands singleton window managers to the controllers through
 * their static properties. Unhandled exceptions are logged, answered with a message chosen from
 * the exception text, and always end in a Shutdown run on the UI thread.
 */
using SingingTool.Controller;
using System;
using System.IO;
using System.Windows;
using SingingTool.Const;
using SingingTool.Controller.SynthEngine;
using SingingTool.Controller.ViewModel;
using System.Threading.Tasks;
using SingingTool.Helper;
using System.Windows.Input;
using SingingTool.Module;
using SingingTool.Module.TrackWin;

namespace SingingTool
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set after the network-check message has been shown once, so later crash events with the
        /// same text shut down without another dialog.
        /// </summary>
        private bool _isXStudioCheckNetWorkWhenInitExceptionHandled = false;

        /// <summary>
        ///启动应用程序
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Logging is set up before any handler is attached, because the handlers and App_Exit
            // all log through LogController.
            LogController.Instance.InitWhenAppStart();
            LogController.Instance.LogAppOpen();
            // The handlers are attached before AppController is first touched, so a crash in the
            // rest of startup is logged and handled.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Current.Exit += App_Exit;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            // The wait cursor is cleared only at the end of this method, so an exception during
            // startup leaves it set.
            Mouse.OverrideCursor = Cursors.Wait;

            var appMain = AppController.Instance;//调用会触发AppController的静态构造函数
            var pList = e.Args;
            // Each argument that is not .svip shows a message and the loop goes on, while the
            // first .svip argument ends the loop whether its path parses or not. For example, with
            // "a.txt b.svip c.svip", a.txt gets a message, b.svip is taken and c.svip is ignored.
            foreach (var p in pList)
            {
                // EndsWith is case-sensitive here, so "x.SVIP" gets the unrecognised-type message.
                if (p.EndsWith(".svip"))
                {
                    FileInfo fi = null;

                    // The FileInfo constructor checks only the path's form, not whether the file
                    // exists, and these three failures leave fi null so no path is set.
                    try
                    {
                        fi = new FileInfo(p);
                    }
                    catch (ArgumentException)
                    { }
                    catch (PathTooLongException)
                    { }
                    catch (NotSupportedException)
                    { }

                    if (fi != null)
                    {
                        // The raw argument is stored rather than fi.FullName, so a relative path
                        // stays relative.
                        AppController.Instance.ApplicationInputProjectFilePath = p;//设置项目文件路径
                    }
                    //找到第一个参数，可能是文件名的时候就停止，不管文件名是否正确；参数格式参考必剪等软件
                    break;
                }
                else
                {
                    MessageBox.Show(@"无法识别该文件类型：" + p);
                }
            }
            PianoAudioManager.InitAllPianoAudioBuffers();

            //初始化Helpers
            _ = TrackMetadataFetchHelper.Instance;
            // Later controller code reaches these UI managers through the static properties, so
            // each is assigned here before the main window is used.
            TrackChannelViewModel.SelectSingerMgr = SelectSingerMgr.Instance;
            UpdateController.UpdateWindowMgr = UpdateWinMgr.Instance;
            FeedbackController.FeedbackWinMgr = FeedbackWinMgr.Instance;
            MidiController.MidiSelectWinMgr = MidiSelectWinMgr.Instance;
            UserController.SettingCleanerForUserLogout = SettingCleanerForUserLogout.Instance;
            UserController.LoginWinMgr = LoginWinMgr.Instance;
            ValidationController.WarningMessageMgr = WarningMessageMgr.Instance;

            TrackWinController.Instance.TrackWinScrollZoomInfoProvider = new TrackWinScrollZoomInfoProvider();

            Mouse.OverrideCursor = null;
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var errMsg = e.Exception == null ? "Unknown crash" : e.Exception.ToString();
            LogController.Instance.LogException(@"UnobservedTaskException", errMsg);
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            LogController.Instance.LogAppClose();
        }

        /// <summary>
        /// XSTUDIO：最终的总异常处理，如果能走到这里来程序就是挂了，一票否决！
        /// 此处异常LogController的抛出的异常会直接在LogController的匿名线程中继续抛出，而不会重定向到这里！（线程独立异常未捕获一票否决机制）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var errMsg = e.ExceptionObject == null ? "Unknown crash" : e.ExceptionObject.ToString();
            LogController.Instance.LogException(@"Unknown crash", errMsg);
            // ToString includes inner exceptions, so matching on the text also catches a
            // DllNotFoundException wrapped in another exception.
            if (e.ExceptionObject is DllNotFoundException || errMsg.Contains(@"DllNotFoundException"))
            {
                MessageBox.Show(@"运行失败，请先安装软件包中的VC_redist.x64.exe，以获得最新的运行库", ToolConstValues.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (errMsg.Contains(@"XStudioCheckNetWorkWhenInitException"))
            {
                if (!_isXStudioCheckNetWorkWhenInitExceptionHandled)
                {
                    MessageBox.Show(@"抱歉，获取歌手信息失败，软件即将关闭，请检查网络设置，并稍后重试。");
                    _isXStudioCheckNetWorkWhenInitExceptionHandled = true;//确保之后不再弹窗
                }
            }
            else
            {
                bool rst;
                // The question is asked on whatever thread crashed; the save and Shutdown run on
                // the UI thread. A main window that is missing or not a MainWindow gets no save
                // attempt, and the save's result is not checked before Shutdown.
                if (MessageBoxResult.Yes == MessageBox.Show(@"应用程序中发生了无法处理的异常，将被强制关闭，关闭之前是否尝试保存当前工程？", ToolConstValues.AppName
                        , MessageBoxButton.YesNo, MessageBoxImage.Error))
                {
                    Current.Dispatcher.Invoke(() => (Current.MainWindow as MainWindow)?.MainMenu_File_SaveAs(out rst));
                }
            }
            // Every branch ends here, and Invoke blocks the crashing thread until Shutdown has run
            // on the UI thread.
            Current.Dispatcher.Invoke(() => Shutdown());
        }
    }
}
