/*
 * Main editor window code-behind that turns menu commands, keys and mouse input into calls on the
 * singleton controllers, and keeps the title, guidance overlay and sound-filter menu in step with
 * controller events. Startup runs from the Loaded handler: a runtime probe, opening a project from
 * the app's input path or a recovered backup or the start dialog, an audio device check, an
 * optional first-run guidance prompt, an update check, cache cleanup and CefSharp setup. Many
 * command handlers follow one pattern, where CanExecute blocks the action while playback runs and
 * Executed forwards to a controller. Actions that replace the project (new, menu open, guidance,
 * sample, close) ask to save through SaveCurrentChanges when there are unsaved changes, and stop
 * on Cancel. While guidance runs, the _isGuidanceMode flag and the two rectangles computed by
 * UpdateGuidanceState decide which keys and clicks the Preview handlers let through.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using WPF = System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Guidance;
using SingingTool.Controller.ViewModel;
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Library.RedoUndo;
using SingingTool.Library.UI;
using SingingTool.Module.Loading;
using SingingTool.Module.InitWin;
using SingingTool.Module.Dialogs;
using SingingTool.Module.Preferences;
using SingingTool.Module.Singer;
using SingingTool.Module.Guidance;
using SingingTool.Module.Guidance.Sample;
using SingingTool.Model;
using SingingTool.Controller.Util.LyricValidation;
using CefSharp;
using System.IO;

namespace SingingTool
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A RoutedCommand has no logic of its own: whether it can run and what it does come from
        /// the CommandBinding that handles it. These are static so that markup and the
        /// InputBindings added in the constructor all reach one shared instance of each command.
        /// </summary>
        public static RoutedCommand ImportMidiFileCmd = new RoutedCommand();
        public static RoutedCommand ImportScoreFileCmd = new RoutedCommand();
        public static RoutedCommand ImportAccompanimentCmd = new RoutedCommand();
        public static RoutedCommand ExportAllTrackAsOneFileCmd = new RoutedCommand();
        public static RoutedCommand ExportAllTrackAsMp3FileCmd = new RoutedCommand();
        public static RoutedCommand ExportAllTrackAsMp348kHzFileCmd = new RoutedCommand();

        public static RoutedCommand ExportSeparatedWavFilesCmd = new RoutedCommand();
        public static RoutedCommand ExportMidiFileCmd = new RoutedCommand();
        public static RoutedCommand UndoCmd = new RoutedCommand();
        public static RoutedCommand RedoCmd = new RoutedCommand();
        public static RoutedCommand ChangeEditModeCmd = new RoutedCommand();
        public static RoutedCommand ExchangeParamTypeCmd = new RoutedCommand();
        public static RoutedCommand ArrowToolCmd = new RoutedCommand();
        public static RoutedCommand PencilToolCmd = new RoutedCommand();
        public static RoutedCommand LineToolCmd = new RoutedCommand();
        public static RoutedCommand EraserToolCmd = new RoutedCommand();
        public static RoutedCommand SettingAutoSaveCmd = new RoutedCommand();
        public static RoutedCommand SetSoundFilterCmd = new RoutedCommand();
        public static RoutedCommand SetSingMethodCmd = new RoutedCommand();
        public static RoutedCommand SetNoteHeadTagSilCmd = new RoutedCommand();
        public static RoutedCommand SetNoteHeadTagSpCmd = new RoutedCommand();
        public static RoutedCommand SetAutoInsertSpCmd = new RoutedCommand();
        public static RoutedCommand ExportAllTrackAsWav48kHzCmd = new RoutedCommand();
        public static RoutedCommand SelectPencilToolCmd = new RoutedCommand();
        public static RoutedCommand SelectSelectingToolCmd = new RoutedCommand();

        public static RoutedCommand EditLyricFromSelectedNoteCmd = new RoutedCommand();
        public static RoutedCommand EditAllLyricsCmd = new RoutedCommand();

        public static RoutedCommand PreferenceSettingCmd = new RoutedCommand();
        public static RoutedCommand AudioDeviceSettingCmd = new RoutedCommand();
        public static RoutedCommand FeedbackCmd = new RoutedCommand();
        public static RoutedCommand UserGuidanceCmd = new RoutedCommand();
        public static RoutedCommand ShowHotKeyListCmd = new RoutedCommand();
        public static RoutedCommand SelectSampleCmd = new RoutedCommand();
        public static RoutedCommand InsertSingTrackCmd = new RoutedCommand();
        public static RoutedCommand SwapParamTypeCommand = new RoutedCommand();
        public static RoutedCommand SetPlayModeCommand = new RoutedCommand();
        public static RoutedCommand SetEditModeCommand = new RoutedCommand();
        public static RoutedCommand DeleteHeadTagCommand = new RoutedCommand();

        /// <summary>
        /// Counts projects started in this session by InitializeNewProject and DoUserGuidance;
        /// CurrentProjectName appends it to the untitled name, so the second new project shows a 2
        /// in the title and as the default export name.
        /// </summary>
        private int newProjectCount = 0;
        /// <summary>
        /// Set only when the start dialog is cancelled, so Window_Closing closes at once without
        /// the save question or the exit confirmation.
        /// </summary>
        private bool _closeWithoutAsk = false;

        //新手引导相关
        private bool _isGuidanceMode;
        /// <summary>
        /// Highlighted area of the current guidance step in maskBoard coordinates, the same space
        /// that e.GetPosition(maskBoard) returns in HandlePreviewMouseEventForGuidance, so the
        /// click tests compare points and rectangles in one coordinate system.
        /// </summary>
        private Rect _guideHighlightRect;
        /// <summary>
        /// Area of the guidance info panel, also in maskBoard coordinates; a left click inside it
        /// always passes while guidance runs.
        /// </summary>
        private Rect _guideInfoPanelRect;

        private VibratoEditingHelper VibratoEditingHelper { get; set; }

        public MainWindow()
        {
            // InitializeComponent must come first: the calls below use trackFilterMenuItem,
            // _trackWin and other named elements that it creates.
            InitializeComponent();
            SetMenuAlignmentLeft();
            InitSoundFilterMenuItems();

            VibratoEditingHelper = new VibratoEditingHelper(this);

            // Static controller events drive this window: a model change stops playback and resets
            // state, history, refresh and guidance changes rebuild the title, preference changes
            // refresh the AI menu check, and edit-area changes replay the current guidance step.
            BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            HistoryMgr.ChangeRedoUndoEvent += Instance_ChangeRedoUndoEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;
            PreferenceController.PreferenceSettingChangedEvent += PreferenceController_PreferenceSettingChangedEvent;
            GuidanceController.ChangeGuidanceStateEvent += GuidanceController_ChangeGuidanceState;
            BaseController.ChangeEditAreaEvent += AppController_ChangeEditAreaEvent;
            // The track panel binds to the view model held by TrackWinController rather than to
            // one owned by this window.
            _trackWin.DataContext = TrackWinController.Instance.TrackWinViewModelData;
            // Syncs the AI interaction menu item with the saved config;
            // PreferenceController_PreferenceSettingChangedEvent repeats this on later changes.
            AIInteractiveSetting.IsChecked = AppController.Instance.AppConfig.AIInteractiveSetting;

            // KeyGesture refuses Shift with a letter, so these two keys of the hotkey list are bound
            // here; the others are in MainWindow.xaml.
            InputBindings.Add(new InputBinding(SetPlayModeCommand, new ShiftLetterGesture(Key.W)));
            InputBindings.Add(new InputBinding(ChangeEditModeCmd, new ShiftLetterGesture(Key.S)));

            // Window-level Preview handlers see input before any child element, which lets
            // guidance mode swallow keys, wheel turns and clicks before the editor controls get
            // them.
            PreviewKeyDown += MainWindow_PreviewKeyDown;
            PreviewMouseWheel += MainWindow_PreviewMouseWheel;

            PreviewMouseLeftButtonDown += MainWindow_PreviewMouseLeftButtonDown;
            PreviewMouseRightButtonDown += MainWindow_PreviewMouseRightButtonDown;
            PreviewMouseDoubleClick += MainWindow_PreviewMouseDoubleClick;
            // Startup work runs in MainWindow_LoadedAsync; SizeChanged replays the current
            // guidance step so the overlay is recomputed for the new layout.
            Loaded += MainWindow_LoadedAsync;
            SizeChanged += MainWindow_SizeChanged;
        }

        /// <summary>
        /// A change of edit area moves the notes and ranges a guidance step may point at, so the
        /// current step is replayed to recompute its overlay.
        /// </summary>
        private void AppController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            if (GuidanceController.Instance.IsGuiding())
            {
                GuidanceController.Instance.RepeatCurrentStep();
            }
        }

        /// <summary>
        /// Double-clicks go through the same filter as single left clicks, so a double-click cannot
        /// reach an area that a single click is kept from.
        /// </summary>
        private void MainWindow_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_isGuidanceMode)
            {
                HandlePreviewMouseEventForGuidance(e);
            }
        }

        /// <summary>
        /// The title is refreshed at once; the overlay update is pushed to the UI thread from a
        /// helper thread, so it runs as a separate dispatcher operation instead of inside the code
        /// that raised the event. Repeat play of the range is switched off on every guidance state
        /// change.
        /// </summary>
        private void GuidanceController_ChangeGuidanceState(object sender, ToolEventArgs e)
        {
            RefreshMainWindowTitle();
            
            PlayRangeController.Instance.IsRepeatPlayRange = false;
            new Thread(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    UpdateGuidanceState();
                });
            }).Start();

        }
        /// <summary>
        /// Rebuilds the guidance overlay from the current step: picks the element to highlight,
        /// takes its rectangle in maskBoard space, narrows it to one note or a piano-roller range
        /// when the step asks, pads it, then places the mask, the info panel and the mouse blocker,
        /// and last applies the step's play range. With guidance off it clears and hides all
        /// overlay parts and returns.
        /// </summary>
        private void UpdateGuidanceState()
        {
            // Cached here because the Preview handlers and WndProc test this flag on every input
            // event instead of asking the controller each time.
            _isGuidanceMode = GuidanceController.Instance.IsGuiding();
            if (!_isGuidanceMode)
            {
                guideInfoCanvas.Children.Clear();
                guideInfoCanvas.Visibility = Visibility.Hidden;

                maskBoard.Visibility = Visibility.Hidden;
                blockMouseEventGrid.Visibility = Visibility.Hidden;
                return;
            }

            var stepInfo = GuidanceController.Instance.GetCurrentStepInfo();


            FrameworkElement highlightView = null;



            // Note and PianoRoller both start from the whole piano roller; the branches below
            // narrow that rectangle to the part the step names.
            switch (stepInfo.HighlightElementInfo.Type)
            {
                case HighLightElementType.ToolPanel:
                    highlightView = toolPanel;
                    break;
                case HighLightElementType.EditWin:
                    highlightView = editWin;
                    break;
                case HighLightElementType.TrackWin:
                    highlightView = _trackWin;
                    break;
                case HighLightElementType.Note:
                    highlightView = editWin.pianoRoller;
                    break;
                case HighLightElementType.PlayBtn:   
                    highlightView = toolPanel.playBtn;
                    break;
                case HighLightElementType.PianoRoller:
                    highlightView = editWin.pianoRoller;
                    break;
            }

            var highlightInfo = stepInfo.HighlightElementInfo;
            // Rectangle of the whole element in maskBoard coordinates; for notes and piano-roller
            // ranges its X and Y are the roller's origin, and the offsets below are added to them.
            var highlightRect = GetViewRectInWindow(highlightView);

            if (highlightInfo.Type == HighLightElementType.Note)
            {
                //计算 note 的位置
                var appStatus = AppController.Instance.AppStatus;
                var pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
                var pixPerKey = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
                // X moves by the note position plus the invalid head bars minus the horizontal
                // view offset, times pixels per position: e.g. Pos 1920, head length 480, offset
                // 960 at 0.1 px per position adds (1920 + 480 - 960) * 0.1 = 144 px.
                highlightRect.X += (highlightInfo.VisibleNoteInfo.Pos +
                    AppController.Instance.GetInvalidHeadBarsLenInPos() - appStatus.EditAreaPosOffset) * pixPerPos;
                // Y counts key rows down from the top visible key: with top index T, key index K
                // and key offset O the note lies (T - K - O) rows below the roller top, e.g. T =
                // 87, K = 60, O = 10 at 20 px per key gives 17 rows, 340 px.
                highlightRect.Y += (ToolConstValues.VisibleTopPianoKeyIndex - highlightInfo.VisibleNoteInfo.KeyIndex -
                    appStatus.EditAreaKeyOffset) * pixPerKey;
                // The highlight covers exactly one note: its width in positions times pixels per
                // position, and one key row tall.
                highlightRect.Width = highlightInfo.VisibleNoteInfo.Width * pixPerPos;
                highlightRect.Height = pixPerKey;
            }
            else if (highlightInfo.Type == HighLightElementType.PianoRoller)
            {
                var appStatus = AppController.Instance.AppStatus;
                var pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
                var pixPerKey = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
                // Only the horizontal range is narrowed, from FromPos to ToPos less the view
                // offset; Y and height keep the full roller, and unlike the note case no head-bar
                // length is added. E.g. FromPos 960, ToPos 2880, offset 0 at 0.1 px per position
                // gives X + 96 and width 192.
                highlightRect.X += (highlightInfo.PianoRollerHighlightRange.FromPos - appStatus.EditAreaPosOffset) * pixPerPos;
                highlightRect.Width = (highlightInfo.PianoRollerHighlightRange.ToPos - highlightInfo.PianoRollerHighlightRange.FromPos) * pixPerPos;
            }

            // Padding grows the rectangle equally on every side and keeps its centre: an expand
            // value of 4 px moves X and Y back by 4 and adds 8 to width and height.
            highlightRect.X -= highlightInfo.ExpandValueInPix;
            highlightRect.Width += highlightInfo.ExpandValueInPix * 2;
            highlightRect.Y -= highlightInfo.ExpandValueInPix;
            highlightRect.Height += highlightInfo.ExpandValueInPix * 2;

            // During playback only the mask is hidden; the info panel and the mouse blocker below
            // are still updated.
            if (!IsPlaying())
            {
                maskBoard.SetVisibleRect(highlightRect);
                maskBoard.Visibility = Visibility.Visible;
                maskBoard.SetMaskMode(stepInfo.MaskMode);
            }
            else
            {
                maskBoard.Visibility = Visibility.Hidden;
            }

            // Stored for HandlePreviewMouseEventForGuidance, which tests clicks against this
            // padded rectangle, not the element's bare bounds.
            _guideHighlightRect = highlightRect;

            // The panel is placed from an anchor on the highlight: the left edge plus the X
            // offset, and the top edge plus the Y offset when
            // IsHighlightRectAnchorPointAtTopLeftOrBottomLeft is true, or the bottom edge plus the
            // Y offset when it is false. E.g. a highlight at (100, 200) sized 300 x 50 with
            // offsets 0 and 10 and the flag false puts the panel at (100, 260).
            _guideInfoPanelRect = highlightRect;
            _guideInfoPanelRect.X += stepInfo.InfoPanelXoffsetFromHighlightRectAnchorPoint;
            _guideInfoPanelRect.Y += stepInfo.InfoPanelYoffsetFromHighlightRectAnchorPoint;
            if (!stepInfo.IsHighlightRectAnchorPointAtTopLeftOrBottomLeft)
            {
                _guideInfoPanelRect.Y += highlightRect.Height;
            }
            _guideInfoPanelRect.Width = stepInfo.InfoPanelWidth;
            _guideInfoPanelRect.Height = stepInfo.InfoPanelHeight;

            // The canvas holds only the current step's panel; clearing it first keeps panels of
            // earlier steps from piling up.
            guideInfoCanvas.Children.Clear();
            var guidanceInfoPanelView = stepInfo.GuidanceInfoPanelView;
            guideInfoCanvas.Children.Add(guidanceInfoPanelView);
            guidanceInfoPanelView.Width = stepInfo.InfoPanelWidth;
            guidanceInfoPanelView.Height = stepInfo.InfoPanelHeight;
            // Uses the same X and Y as _guideInfoPanelRect, whose click test is done in maskBoard
            // coordinates.
            guidanceInfoPanelView.SetValue(Canvas.LeftProperty, _guideInfoPanelRect.X);  
            guidanceInfoPanelView.SetValue(Canvas.TopProperty, _guideInfoPanelRect.Y);
            guideInfoCanvas.Visibility = Visibility.Visible;
            // blockMouseEventGrid is shown when the step forbids clicks in the highlight;
            // HandlePreviewMouseEventForGuidance reads the same flag, so such a click is also
            // marked handled there.
            if (stepInfo.IsBlockMouseEventInHighlightRect)
            {
                blockMouseEventGrid.Visibility = Visibility.Visible;
            }
            else
            {
                blockMouseEventGrid.Visibility = Visibility.Hidden;
            }

            // A step may set where playback starts and ends; GetPosWithBarBeatPos receives the bar
            // number unchanged, since the -1 and +1 cancel, and the beat number one lower.
            if (stepInfo.StartPlayPosition != null)
            {
                var startPos = stepInfo.StartPlayPosition;
                AppController.Instance.SetPlayPos(
                    AppController.Instance.GetPosWithBarBeatPos(startPos.BarNum - 1 + 1, startPos.BeatNum - 1, startPos.PosIndex));
            }

            if (stepInfo.EndPlayPosition != null)
            {
                var endPos = stepInfo.EndPlayPosition;
                PlayRangeController.Instance.SetPlayEndPos(AppController.Instance.GetPosWithBarBeatPos(
                    endPos.BarNum - 1 + 1, endPos.BeatNum - 1, endPos.PosIndex));
            }

        }

        /// <summary>
        /// The overlay rectangles were measured against the old layout, so after a resize the
        /// current step is replayed to measure them again.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (GuidanceController.Instance.IsGuiding())
            {
                GuidanceController.Instance.RepeatCurrentStep();
            }
        }

        /// <summary>
        /// Right clicks are swallowed everywhere during guidance, the highlight and the info panel
        /// included.
        /// </summary>
        private void MainWindow_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isGuidanceMode)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Decides whether a left click or double-click passes during guidance. The point is taken
        /// in maskBoard space to match the stored rectangles. A click in the info panel passes; a
        /// click in the highlight passes only when the step does not block it; any other click is
        /// marked handled, so no child control receives it.
        /// </summary>
        private void HandlePreviewMouseEventForGuidance(MouseButtonEventArgs e)
        {
            if (_isGuidanceMode)
            {
                var pointInMaskBoard = e.GetPosition(maskBoard);
                var guidanceStepInfo = GuidanceController.Instance.GetCurrentStepInfo();
                if (_guideInfoPanelRect.Contains(pointInMaskBoard))
                {
                    return;
                }

                if (guidanceStepInfo.IsBlockMouseEventInHighlightRect == false &&
                    _guideHighlightRect.Contains(pointInMaskBoard))
                {
                    return;

                }
                e.Handled = true;
                return;
            }
        }

        private void MainWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_isGuidanceMode)
            {
                HandlePreviewMouseEventForGuidance(e);
            }
        }

        /// <summary>
        /// The vertical wheel is swallowed during guidance; WndProc does the same for the
        /// horizontal wheel by skipping it while the flag is set.
        /// </summary>
        private void MainWindow_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_isGuidanceMode)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// WPF has no event for the horizontal wheel (WM_MOUSEHWHEEL, the touch pad's sideways
        /// scroll): the window's messages are hooked, and its delta goes to the board under the
        /// mouse that takes it. Blocked during guidance, as the vertical wheel is.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HWND exists by the time OnSourceInitialized runs, so the hook can be installed
            // here; the ?. skips it if no HwndSource is found for the handle.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProc);
        }

        /// <summary>
        /// Returns IntPtr.Zero for every message; only the handled flag changes the outcome, and
        /// only for a WM_MOUSEHWHEEL that reaches a handler.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_MOUSEHWHEEL = 0x020E;
            if (msg == WM_MOUSEHWHEEL && !_isGuidanceMode)
            {
                // Walks up from the element directly under the mouse to the first ancestor
                // implementing ITouchPadInputHandler, so an inner board gets the delta before the
                // containers around it. If the element is not a Visual the walk never starts and
                // the message passes unhandled.
                for (DependencyObject element = Mouse.DirectlyOver as Visual; element != null; element = VisualTreeHelper.GetParent(element))
                {
                    if (element is ITouchPadInputHandler handler)
                    {
                        // The delta is the high word of wParam; the short cast keeps its sign, so
                        // a high word of 0xFF88 becomes -120 rather than 65416.
                        handler.HorizontalScrollByTouchPad((short)((wParam.ToInt64() >> 16) & 0xFFFF));
                        // Marking the message handled ends its processing once one board has taken
                        // the delta; the break stops the walk at that board.
                        handled = true;
                        break;
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Runs two checks in order: a mandatory update shows the forced dialog and returns,
        /// otherwise a newer optional client shows the normal dialog. ConfigureAwait(false) lets
        /// the continuations run off the UI thread, so each dialog is marshalled back through
        /// Dispatcher.Invoke from a short-lived thread. Any exception is logged and dropped, so a
        /// failed check does not stop startup.
        /// </summary>
        private async Task DetectUpdateAsync()
        {
            try    // 为防止导致启动不起来，这里需要一个 try catch
            {
                using (CancellationTokenSource cts = new CancellationTokenSource())
                {
                    bool mustUpdate = await UpdateController.Instance.CheckNeedUpdateAsync(cts.Token).ConfigureAwait(false);
                    if (mustUpdate)
                    {
                        // The update URL is fetched before the forced-update dialog is shown.
                        await UpdateController.Instance.GetUpdateUrl().ConfigureAwait(false);
                        new Thread(() =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                UpdateController.Instance.ShowUpdateInfoAsync(true);
                            });
                        }).Start();
                        return;
                    }

                    bool hasNewClientVersion = await UpdateController.Instance.HasNewVersionClient().ConfigureAwait(false);
                    if (hasNewClientVersion)
                    {
                        new Thread(() =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                UpdateController.Instance.ShowUpdateInfoAsync(false);
                            });
                        }).Start();
                    }
                }
            }
            catch (Exception ex)
            {
                LogController.Instance.LogException(ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes top-level folders under LocalApplicationData's warp\packages whose path contains
        /// either name but not the current ClientVersion. Every exception is swallowed, so a folder
        /// that cannot be deleted ends the sweep quietly and does not reach the Loaded handler.
        /// </summary>
        private void CleanObsoleteCache()
        {
            try
            {
                var parentPath = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"warp\packages");
                if (System.IO.Directory.Exists(parentPath))
                {
                    var directories = System.IO.Directory.GetDirectories(parentPath, "*", System.IO.SearchOption.TopDirectoryOnly);
                    foreach (var obsoleteDir in directories)
                    {
                        // Both tests are substring matches on the full path, so a folder whose
                        // path contains ClientVersion anywhere is kept.
                        if (obsoleteDir.Contains("StudioVoICE") || obsoleteDir.Contains(ToolConstValues.AppName))
                        {
                            if (!obsoleteDir.Contains(ToolConstValues.ClientVersion))
                            {
                                DeleteDirectory(obsoleteDir);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initialises CefSharp once per process; the IsInitialized check turns a repeat call into
        /// a no-op. Subprocesses are set to exit when this process closes and CefSharp logging is
        /// disabled. Window_Closing calls Cef.Shutdown before exiting.
        /// </summary>
        private static void InitCefSharp()
        {
            if (!Cef.IsInitialized)
            {
                CefSharpSettings.SubprocessExitIfParentProcessClosed = true;
                CefSharp.WinForms.CefSettings settings = new CefSharp.WinForms.CefSettings();
                settings.LogSeverity = LogSeverity.Disable;
                settings.CefCommandLineArgs.Add("no-proxy-server"); // 不使用代理，加快启动速度
                Cef.Initialize(settings);
            }
        }

        /// <summary>
        /// Deletes the files, then each subfolder recursively, then the folder itself; the final
        /// Directory.Delete is non-recursive and throws if anything is left, which
        /// CleanObsoleteCache swallows.
        /// </summary>
        private void DeleteDirectory(string path)
        {
            DirectoryInfo di = new DirectoryInfo(path);
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo dir in di.GetDirectories())
            {
                dir.Delete(true);
            }
            Directory.Delete(path);
        }

        private void InstallComponents()
        {
        }

        /// <summary>
        /// Forces menus to drop left-aligned. SystemParameters.MenuDropAlignment is true when menus
        /// are right-aligned to their item; the private static field behind it is found by
        /// reflection and set to false. If the field is not found, info is null and nothing
        /// changes.
        /// </summary>
        public void SetMenuAlignmentLeft()
        {
            System.Reflection.FieldInfo info = typeof(SystemParameters).GetField("_menuDropAlignment", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (SystemParameters.MenuDropAlignment && info != null)
            {
                info.SetValue(null, false);
            }
        }

        /// <summary>
        /// Probe run at load: the lyric check is called once with a sample character and any
        /// exception is logged; if the exception text names DllNotFoundException, a message box
        /// asks for the runtime package to be installed. The exception is rethrown in every case,
        /// so MainWindow_LoadedAsync stops before opening anything.
        /// </summary>
        private void CheckVcRedistInstallSituation()
        {
            try
            {
                LyricValidationUtil.IsLegalLyricForEngine("啊");
            }
            catch (Exception exception)
            {
                var exceptionText = exception == null ? "Unknown crash" : exception.ToString();
                LogController.Instance.LogException("no vc_redist", exceptionText);

                if (exceptionText.Contains("DllNotFoundException"))
                {
                    MessageBox.Show("运行失败，请先安装软件包中的VC_redist.x64.exe，以获得最新的运行库",
                        ToolConstValues.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                throw exception;
            }
        }

        /// <summary>
        /// Startup sequence after the window has loaded. The runtime probe runs first and aborts
        /// the load by throwing. A project path given to the app is opened; if none was given or it
        /// failed, a pending backup is offered, and only when no backup is recovered does the start
        /// dialog run. The audio output check, the first-run guidance prompt, the update check,
        /// cache cleanup and CefSharp setup follow in that order.
        /// </summary>
        private void MainWindow_LoadedAsync(object sender, RoutedEventArgs e)
        {
            CheckVcRedistInstallSituation();
            bool needCheckUpdate = true;
            var openParam = ActionWhenWinLoaded.ShowInitWin;


            var projFileNameFromParameter = AppController.Instance.ApplicationInputProjectFilePath;
            if (!string.IsNullOrEmpty(projFileNameFromParameter))
            {
                // On success OpenProjectFile has already run TryRecoverBackupFile, so the check
                // below is not needed on this path.
                if (OpenProjectFile(projFileNameFromParameter))
                {
                    openParam = ActionWhenWinLoaded.OpenProjectFromParam;
                }
                else
                {
                    openParam = ActionWhenWinLoaded.ShowInitWin;
                }
            }

            // The && short-circuits: after a project opened from the input path no second backup
            // check runs here; on the other path a recovered backup replaces the start dialog.
            if (openParam == ActionWhenWinLoaded.ShowInitWin
                && !TryRecoverBackupFile())
            {
                var model = new InitWinViewModel();
                InitWindow initWin = new InitWindow(model);
                initWin.Owner = this;
                initWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Modal: the branches below read model.Action, which the start dialog sets before
                // it closes.
                initWin.ShowDialog();
                if (model.Action == InitWinAction.CancelOrEsc)
                {
                    // Cancel or Esc on the start dialog closes the app, and the flag skips the
                    // save and exit prompts in Window_Closing.
                    _closeWithoutAsk = true;
                    Close();
                }
                else if (model.Action == InitWinAction.NewProject)
                {
                    CreateNewProject();
                }
                else if (model.Action == InitWinAction.OpenProject)
                {
                    bool isCanceled = false;
                    // Falls back to a new project both when the file dialog is dismissed and when
                    // the chosen file fails to open, since OpenProjectFileInDialog reports both as
                    // isCanceled.
                    OpenProjectFileInDialog(out isCanceled);
                    if (isCanceled)
                    {
                        CreateNewProject();
                    }
                }
                else if (model.Action == InitWinAction.OpenRecentProject)
                {
                    // A recent project that fails to open also falls back to a new project.
                    var isOpenProject = OpenProjectFile(model.SelectedProjectFilePath);
                    if (!isOpenProject)
                    {
                        CreateNewProject();
                    }
                }
                else if (model.Action == InitWinAction.OpenSampleProject)
                {
                    // A sample whose guidance fails to start falls back to a new project as well.
                    var isSampleStarted = GuidanceController.Instance.StartSampleGuiding(model.SelectedSampleName);
                    if (!isSampleStarted)
                    {
                        CreateNewProject();
                    }
                }
            }

            // If the current wave-out device check fails, the same device setup that
            // AudioDeviceSettingCmd runs is started here.
            if (!PlayControllerMgr.CheckWaveOutDeviceWorks())
            {
                PlayHelper.SetWaveOutDeviceForPlayController();
            }

            // New users are asked once whether to start guidance; the prompt is queued from a
            // helper thread onto the UI thread, so it runs after this handler, waits 600 ms, and
            // the new-user flag is cleared whatever the answer.
            if (AppController.Instance.AppConfig.IsNewUser)
            {
                new Thread(() =>
                {
                    Dispatcher.Invoke(new Action(async () =>
                    {
                        await Task.Delay(600);
                        EnterGuidanceDlg enterGuidanceDlg = new EnterGuidanceDlg();
                        var result = enterGuidanceDlg.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            DoUserGuidance();
                            needCheckUpdate = false;
                        }

                        AppController.Instance.UnsetNewUser();
                    }));
                }).Start();
            }

            if (needCheckUpdate)
            {
                // DetectUpdateAsync is started without awaiting; its own try/catch keeps its
                // errors out of this handler.
                DetectUpdateAsync();
            }

            // Cleanup and CefSharp setup run after the modal dialogs above have closed.
            CleanObsoleteCache();
            InitCefSharp();

            LogController.Instance.LogEnterMainWin();
        }

        private void PreferenceController_PreferenceSettingChangedEvent(object sender, ToolEventArgs e)
        {
            AIInteractiveSetting.IsChecked = AppController.Instance.AppConfig.AIInteractiveSetting;
        }

        /// <summary>
        /// A replaced app model stops playback, resets the app, track and edit views to their
        /// defaults, then sets the play position to 480.
        /// </summary>
        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            PlayControllerMgr.StopPlay();
            AppController.Instance.ReturnToDefaultAppState();
            TrackWinController.Instance.ReturnToDefaultTrakWinState();
            EditWinController.Instance.ReturnToDefaultEditWinState();
            AppController.Instance.SetPlayPos(480);
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            RefreshMainWindowTitle();
        }

        private void Instance_ChangeRedoUndoEvent(object sender, ToolEventArgs e)
        {
            RefreshMainWindowTitle();
        }

        /// <summary>
        /// Delete or Backspace deletes the selected elements through the same controller call as
        /// DeleteCmd.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                SelectingController.Instance.DeleteSelectedElems();
            }
        }


        /// <summary>
        /// Asks to save only when the history is off its save point; any answer but Cancel leads to
        /// the file dialog. A dismissed file dialog or a failed open leaves the current project in
        /// place.
        /// </summary>
        private void MainMenu_File_Open()
        {
            MessageBoxResult saveResult = MessageBoxResult.Yes;
            if (!HistoryMgr.Instance.IsOnSavePoint())
            {
                saveResult = SaveCurrentChanges("将要打开新文件, 是否保存当前工程？");
            }

            if (saveResult != MessageBoxResult.Cancel)
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Filter = ToolConstValues.AppName + " 工程文件 (*.svip)|*.svip|(*.*)|*.*";
                openFileDialog.Title = "打开文件";
                if (openFileDialog.ShowDialog() == true)
                {
                    string projectPath = openFileDialog.FileName;
                    OpenProjectFile(projectPath);
                }
            }
        }

        /// <summary>
        /// Asks Yes/No/Cancel and acts on it: Yes saves to the current path or, for an untitled
        /// project, through Save As; No deletes the backup. Callers only test for Cancel, so both
        /// Yes and No let them go on.
        /// </summary>
        private MessageBoxResult SaveCurrentChanges(string message)
        {
            MessageBoxResult result = MessageBox.Show(message, ToolConstValues.AppName, MessageBoxButton.YesNoCancel,
                MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {

                if (!string.IsNullOrEmpty(AppController.Instance.AppModel.ProjectFilePath))
                {
                    // 当前打开的是已有工程
                    MainMenu_File_Save();
                }
                else
                {
                    // 当前打开的是新建工程
                    bool isCanceled = false;
                    MainMenu_File_SaveAs(out isCanceled);
                    if (isCanceled)
                    {
                        result = MessageBoxResult.No; // Save As was cancelled: treat it as not saving
                        BackupController.Instance.DeleteBackupFile();
                    }
                }
            }
            else if (result == MessageBoxResult.No)
            {
                BackupController.Instance.DeleteBackupFile();
            }

            return result;
        }

        /// <summary>
        /// Untitled projects go through Save As; projects with a path are saved in place.
        /// </summary>
        private void MainMenu_File_Save()
        {
            var appModel = AppController.Instance.AppModel;
            if (string.IsNullOrEmpty(appModel.ProjectFilePath))
            {
                bool isCanceled = false;
                MainMenu_File_SaveAs(out isCanceled);
            }
            else
            {
                SaveCurrentProject(appModel.ProjectFilePath);
            }
        }

        /// <summary>
        /// isCancel is true only when the save dialog is dismissed; a failed save after a file was
        /// picked still reports false, with the error shown by SaveCurrentProject.
        /// </summary>
        public void MainMenu_File_SaveAs(out bool isCancel)
        {
            isCancel = false;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = ToolConstValues.AppName + " 工程文件|*.svip";
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                string projectFilePath = saveFileDialog.FileName;
                SaveCurrentProject(projectFilePath);
            }
            else
            {
                isCancel = true;
            }
        }

        /// <summary>
        /// On failure a message is shown and the title is left as it was; on success the title is
        /// rebuilt with the saved file's name.
        /// </summary>
        private void SaveCurrentProject(string projectPath)
        {
            if (!AppController.Instance.SaveAppProjectFile(projectPath))
            {
                MessageBox.Show("保存当前工程出错！");
                return;
            }
            RefreshMainWindowTitle();  // 保存以后显示文件名
        }

        private void MainMenu_File_ImportScoreFile()
        {
        }

        private void MainMenu_File_ImportAccompaniment()
        {
            // Accepts wav, mp3 and aiff files and hands the chosen path to
            // InstrumentController.ReadInstrumentFile.
            Microsoft.Win32.OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "伴奏文件|*.wav;*.mp3;*.aiff";
            openFileDialog.Title = "导入伴奏";
            if (openFileDialog.ShowDialog() == true)
            {
                string accompanimentFilePath = openFileDialog.FileName;
                InstrumentController.Instance.ReadInstrumentFile(accompanimentFilePath);
            }
        }

        /// <summary>
        /// Toggles note and parameter editing. Leaving note mode is refused when
        /// ValidateOverlapedNotes(true) returns true; going back from parameter mode to note mode
        /// is not checked.
        /// </summary>
        private void MainMenu_Edit_ChangeMode()
        {
            var status = AppController.Instance.AppStatus;
            switch (status.EditMode)
            {
                case EditMode.EditNote:
                    if (ValidationController.Instance.ValidateOverlapedNotes(true))
                    {
                        return;
                    }
                    AppController.Instance.SetEditMode(EditMode.EditParam);
                    break;
                case EditMode.EditParam:
                    AppController.Instance.SetEditMode(EditMode.EditNote);
                    break;
            }
        }

        private void MainMenu_Setting_ShowBackgroundLines(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Along the menu path two checks run: ValidateForExportingAudio for login in the command
        /// handler, then ValidateBeforePalyOrExport here before the file dialog. The default file
        /// name is CurrentProjectName, and the flag picks the 48 kHz wave type over the standard
        /// one.
        /// </summary>
        private void MainMenu_File_ExportAllAsOneWaveFile(bool isWav48kHz)
        {
            if (!ValidationController.Instance.ValidateBeforePalyOrExport())
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = (@"Wave(.wav)|*.wav");
            saveFileDialog.FileName = CurrentProjectName; // Default file name
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                ExportAudioFileType fileType = ExportAudioFileType.Wave;
                if (isWav48kHz)
                {
                    fileType = ExportAudioFileType.Wave48kHz;
                }
                string audioFilePath = saveFileDialog.FileName;
                ExportAllAsOneAudioFile(audioFilePath, fileType);
            }
        }
        /// <summary>
        /// Same flow as the wave export, for mp3; is48k picks Mp348kHz over Mp3.
        /// </summary>
        private void MainMenu_File_ExportAllAsOneMp3FileAsync(bool is48k)
        {
            if (!ValidationController.Instance.ValidateBeforePalyOrExport())
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = (@"Mp3(.mp3)|*.mp3");
            saveFileDialog.FileName = CurrentProjectName;  // Default file name
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                ExportAudioFileType exportType = is48k ? ExportAudioFileType.Mp348kHz : ExportAudioFileType.Mp3 ;
                string audioFilePath = saveFileDialog.FileName;
                ExportAllAsOneAudioFile(audioFilePath, exportType);
            }
        }

        /// <summary>
        /// The export runs inside a modal loading dialog owned by this window, so the editor stays
        /// blocked until that dialog closes.
        /// </summary>
        private void ExportAllAsOneAudioFile(string filePath, ExportAudioFileType type)
        {
            ExportOneAudioFileLoadingDlg dlg = new ExportOneAudioFileLoadingDlg(filePath, type);
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
        }

        private void MainMenu_File_ExportAllAsSeparateFiles()
        {
        }

        /// <summary>
        /// Writes the MIDI file and reports success or failure in a message box; no validation runs
        /// before the file dialog.
        /// </summary>
        private void MainMenu_ExportMidi()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = (@"Midi|*.mid");
            saveFileDialog.RestoreDirectory = true;
            if (saveFileDialog.ShowDialog() == true)
            {
                string midiFilePath = saveFileDialog.FileName;
                if (MidiController.Instance.WriteMidiFile(midiFilePath))
                {
                    MessageBox.Show("导出Midi成功");
                }
                else
                {
                    MessageBox.Show("导出Midi出现错误");
                }
            }
        }

        private bool IsPlaying()
        {
            return AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing;
        }

        /// <summary>
        /// Shared guard for commands that edit notes: playback stopped and note edit mode active.
        /// </summary>
        private bool IsNotPlayingAndInNoteEditMode()
        {
            var appStatus = AppController.Instance.AppStatus;
            return appStatus.PlaybackStatus != PlaybackStatus.Playing && appStatus.EditMode == EditMode.EditNote;

        }

        #region == 可重复利用的代码块 ==

        private void New_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Project-level commands are offered only while playback is stopped; WPF requeries
            // CanExecute, so the bound menu items and shortcuts are disabled while playing.
            e.CanExecute = !IsPlaying();
        }

        private void New_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreateNewProject();
        }

        private void Open_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_File_Open();
        }

        private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();

        }

        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_File_Save();
        }

        private void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The cancel result is discarded; a Save As started from the menu has nothing to fall
            // back to.
            MainMenu_File_SaveAs(out _);
        }

        private void ImportMidi_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode();
        }

        private void ImportMidi_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MidiController.Instance.DoImportMidiTrack();
        }

        private void ImportInstrument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode();
        }

        private void ImportInstrument_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_File_ImportAccompaniment();
        }

        private void ExportWavAllTrackAsOneFileCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportWavAllTrackAsOneFileCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a login nothing is exported; the login prompt may start a login, but this
            // call still returns without exporting.
            if (ValidateForExportingAudio())
            {
                MainMenu_File_ExportAllAsOneWaveFile(false);
            }
        }

        private void ExportSeparatedWavFilesCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportSeparatedWavFilesCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_File_ExportAllAsSeparateFiles();
        }

        private void ExportMidiFileCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportMidiFileCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_ExportMidi();
        }

        private void UndoCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Undo and redo also need a non-empty list in HistoryMgr, so they are disabled at
            // either end of the history.
            e.CanExecute = !IsPlaying() && !HistoryMgr.Instance.IsUndoListEmpty();
        }

        private void UndoCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.Undo();
        }

        private void RedoCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying() && !HistoryMgr.Instance.IsRedoListEmpty();
        }

        private void RedoCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.Redo();
        }

        private void CutCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void CutCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClipboardController.Instance.Cut();
        }

        private void CopyCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void CopyCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClipboardController.Instance.Copy();
        }

        private void PasteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered only when the clipboard controller reports data to paste.
            e.CanExecute = !IsPlaying() && ClipboardController.Instance.IsClipboardContainData();
        }

        private void PasteCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClipboardController.Instance.Paste();
        }

        private void SelectAllCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void SelectAllCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Select All does nothing in parameter mode even though the command stays enabled
            // there.
            if (AppController.Instance.AppStatus.EditMode == EditMode.EditNote)
            {
                SelectingController.Instance.SelectAllNote();
            }
        }

        private void DeleteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void DeleteCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SelectingController.Instance.DeleteSelectedElems();
        }

        private void ChangeEditModeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, even while playing; MainMenu_Edit_ChangeMode may still refuse to
            // leave note mode.
            e.CanExecute = true;
        }

        private void ChangeEditModeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_Edit_ChangeMode();
        }

        private void ExchangeParamTypeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExchangeParamTypeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ArrowToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The tool switches are always enabled, playing or not.
            e.CanExecute = true;
        }

        private void ArrowToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Arrow);
        }

        private void PencilToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void PencilToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Pencil);
        }

        private void LineToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void LineToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Line);
        }

        private void EraserToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void EraserToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Eraser);
        }

        private void SettingAutoSaveCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void SettingAutoSaveCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Offers to save, then picks the singer: the configured default, or one chosen in the
        /// singer dialog. If that dialog closes with no singer chosen, no project is created,
        /// though the save question has already been answered.
        /// </summary>
        private void CreateNewProject()
        {
            MessageBoxResult saveResult = MessageBoxResult.Yes;
            if (!HistoryMgr.Instance.IsOnSavePoint())
            {
                saveResult = SaveCurrentChanges("将要新建新工程, 是否保存当前工程？");
            }

            if (saveResult != MessageBoxResult.Cancel)
            {
                if (string.IsNullOrEmpty(AppController.Instance.AppConfig.DefaultAISingerId))
                {
                    AISingerSelectDialog dialog = new AISingerSelectDialog(null);
                    dialog.Owner = this;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dialog.ShowDialog();
                    var context = dialog.DataContext as AISingerSelectViewModel;
                    // The detail flag is cleared on the dialog's view model after the dialog has
                    // closed.
                    context.IsShowDetail = false;
                    if (context.SelectedSinger != null)
                    {
                        InitializeNewProject(context.SelectedSinger.Id);
                    }
                }
                else
                {
                    InitializeNewProject(AppController.Instance.AppConfig.DefaultAISingerId);
                }
            }
        }

        /// <summary>
        /// Replaces the model with a new one for the singer, bumps newProjectCount so the untitled
        /// title gets a fresh number, and raises the AI trigger for a new project.
        /// </summary>
        private void InitializeNewProject(string singerId)
        {
            AppController.Instance.NewAppModel(singerId);
            ++newProjectCount;
            RefreshMainWindowTitle();

            AITriggerController.Instance.CreateNewProjectTriggerEvent();
        }

        /// <summary>
        /// isCanceled is true both when the dialog is dismissed and when the chosen file fails to
        /// open; the start dialog falls back to a new project in either case.
        /// </summary>
        private void OpenProjectFileInDialog(out bool isCanceled)
        {
            isCanceled = false;
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = ToolConstValues.AppName + " 工程文件 (*.svip)|*.svip|(*.*)|*.*";
            openFileDialog.Title = "打开文件";
            if (openFileDialog.ShowDialog() == true)
            {
                string projectPath = openFileDialog.FileName;
                isCanceled = !OpenProjectFile(projectPath);
            }
            else
            {
                isCanceled = true;
            }
        }

        /// <summary>
        /// Returns true when the file opens, and also when filePath equals the current project's
        /// path, in which case nothing is reloaded. On failure the message tells a file from a
        /// newer version apart from other errors. On success a pending backup is offered and the
        /// title, the AI trigger and the recent-project list are updated.
        /// </summary>
        private bool OpenProjectFile(string filePath)
        {
            bool isSucceed = true;
            var appMod = AppController.Instance.AppModel;
            if (filePath != appMod.ProjectFilePath)
            {
                // A wait cursor is shown while the project loads; it is cleared again after either
                // outcome.
                Mouse.OverrideCursor = Cursors.Wait;
                if (!AppController.Instance.OpenAppProjectFile(filePath, out var isNeedUpdateVersion))
                {
                    isSucceed = false;
                    if (isNeedUpdateVersion)
                    {
                        MessageBox.Show("遇到高版本的工程文件，请更新软件再打开:" + filePath,
                            ToolConstValues.AppName);
                    }
                    else
                    {
                        MessageBox.Show("打开文件出错:" + filePath, ToolConstValues.AppName);
                    }
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    TryRecoverBackupFile();
                    RefreshMainWindowTitle();
                    AITriggerController.Instance.TriggerOpenProjectFinishedEvent();
                    RecentProjectController.Instance.UpdateRecentProject();
                }

                Mouse.OverrideCursor = null;
            }

            return isSucceed;
        }

        /// <summary>
        /// Name used in the title and as the default export file name: the project file name
        /// without its extension, or for untitled projects a prefix plus newProjectCount, e.g. 2
        /// after two new projects.
        /// </summary>
        private string CurrentProjectName
        {
            get
            {
                string title = "";
                var appModel = AppController.Instance.AppModel;
                if (!string.IsNullOrEmpty(appModel.ProjectFilePath))
                {
                    title = System.IO.Path.GetFileNameWithoutExtension(appModel.ProjectFilePath);
                }
                else
                {
                    title = "新工程" + Convert.ToString(newProjectCount);
                }
                return title;
            }
        }

        /// <summary>
        /// An asterisk marks unsaved changes, judged by HistoryMgr's save point; the title is
        /// rebuilt after saves, undo/redo, refresh and guidance events.
        /// </summary>
        private void RefreshMainWindowTitle()
        {
            string modifyFlag = "";
            if (!HistoryMgr.Instance.IsOnSavePoint())
            {
                modifyFlag = "*";
            }
            this.Title = "X Studio · 歌手 " + ToolConstValues.ClientVersion + @" - " + CurrentProjectName + modifyFlag;
        }

        /// <summary>
        /// Three paths decide Cancel: a forced close skips all prompts; unsaved changes go through
        /// SaveCurrentChanges and stop only on Cancel; a saved project still asks for a plain
        /// confirmation. Once the close goes ahead, cleanup runs and the process exits.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_closeWithoutAsk)
            {
                e.Cancel = false;
            }
            else if (!HistoryMgr.Instance.IsOnSavePoint())
            {
                var result = SaveCurrentChanges("退出前是否保存当前工程？");
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
                else
                {
                    e.Cancel = false;
                }
            }
            else
            {
                var result = MessageBox.Show("确认退出？", ToolConstValues.AppName, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    e.Cancel = false;
                }
            }

            if (!e.Cancel)
            {
                // Environment.Exit ends the process, so the backup deletion, log flush and
                // CefSharp shutdown must all come before it.
                BackupController.Instance.DeleteBackupFile();
                LogController.Instance.FlushAndTearDown();
                Cef.Shutdown();
                Environment.Exit(0);
            }

        }

        /// <summary>
        /// A click outside the focused TextBox moves focus to virtualBtn and swallows that click;
        /// clicks inside the box pass. E.g. for a box 100 wide, a click at X = 120 in the box's
        /// coordinates counts as outside.
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var nowFocusElem = Keyboard.FocusedElement;
            if (nowFocusElem != null)
            {
                if (nowFocusElem is TextBox)
                {
                    var tb = nowFocusElem as TextBox;
                    var pt = e.GetPosition(tb);
                    if (pt.X < 0 || pt.X > tb.ActualWidth || pt.Y < 0 || pt.Y > tb.ActualHeight)
                    {
                        virtualBtn.Focus();
                        e.Handled = true;
                    }
                }

            }
        }

        private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 这是为了防止 文本 状态下， 按回车导致 歌词在编辑器中 清空的的BUG
            if (e.Key == Key.Enter)
            {
                var nowFocusElem = Keyboard.FocusedElement;
                if (nowFocusElem != null)
                {
                    // Enter in any TextBox except the note lyric input moves the focus to
                    // virtualBtn; in the lyric input the key is left alone.
                    if (nowFocusElem is TextBox
                        && (nowFocusElem != this.editWin.noteBoard.GetNoteLyricInputTextBox())
                        )
                    {
                        virtualBtn.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// A wheel turn while a TextBox has focus only moves the focus away; the turn is swallowed,
        /// so nothing scrolls on that event.
        /// </summary>
        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var nowFocusElem = Keyboard.FocusedElement;
            if (nowFocusElem != null)
            {
                if (nowFocusElem is TextBox)
                {
                    virtualBtn.Focus();
                    e.Handled = true;
                }

            }
        }

        /// <summary>
        /// Runs before the key bindings. Guidance mode swallows every key unless a TextBox has
        /// focus. Space toggles playback outside text boxes, Escape stops playback or clears the
        /// selection, Shift+arrows extend the selection or shift by an octave, and plain arrows
        /// move the selected notes.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_isGuidanceMode)
            {
                if (Keyboard.FocusedElement == null ||
                    !(Keyboard.FocusedElement is TextBox))
                {
                    e.Handled = true;
                    return;
                }
            }

            // 空格开始和暂停播放
            if (e.Key == Key.Space)
            {
                if (!(Keyboard.FocusedElement is TextBox))
                {
                    PlayOrPause();
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (IsPlaying())
                {
                    // Escape while playing stops playback and returns without touching the
                    // selection; the key is not marked handled.
                    PlayControllerMgr.StopPlay();
                    return;
                }
                else if (SelectingController.Instance.GetSelectedElemType() != SelectElemType.SelectedElemType_None &&
                         !MouseHelper.IsMouseLeftBtnPressed)
                {
                    SelectingController.Instance.UnselectAll(); // 不选中任何对象
                }
            }
            else
            {
                // Once Shift is down with notes selected, an arrow key is consumed even while
                // playing or in param mode, so Shift+arrow never reaches the note move below. Other
                // keys go on to the key bindings (Shift+W, Shift+S, Ctrl+Shift+S, Ctrl+Shift+L).
                if (KeyboardHelper.IsShiftDown && EditWinController.Instance.HasSelectedNote()
                    && (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down))
                {
                    // 扩展音符选取
                    if (!IsPlaying() && AppController.Instance.AppStatus.EditMode == EditMode.EditNote)
                    {
                        // Right and Left extend the selection from the first selected note to the
                        // right or left bound; Up and Down move the selected notes up or down an
                        // octave.
                        switch(e.Key) {
                            case Key.Right:
                                SelectingController.Instance.SelectFromFirstSelectedNoteToRightOrLeftBound(true);
                                break;
                            case Key.Left:
                                SelectingController.Instance.SelectFromFirstSelectedNoteToRightOrLeftBound(false);
                                break;
                            case Key.Up:
                                EditWinController.Instance.RaiseSelectedNotesAnOctave(true);
                                break;
                            case Key.Down:
                                EditWinController.Instance.RaiseSelectedNotesAnOctave(false);
                                break;
                        }
                    }
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Left
                         || e.Key == Key.Right
                         || e.Key == Key.Up
                         || e.Key == Key.Down)
                {
                    // Arrows without a selected note are not marked handled and go on to other
                    // handlers; unlike the Shift branch, no play-state or edit-mode check is made
                    // here.
                    if (EditWinController.Instance.HasSelectedNote())
                    {
                        // 音符的移动
                        var quantizeLenInPos = EditWinController.Instance.QuantizeLengthInPos;
                        int xMoveLenInPos = 0;
                        int yMoveStepOfKeyIndex = 0;
                        if (e.Key == Key.Left)
                        {
                            xMoveLenInPos = -quantizeLenInPos;
                        }
                        else if (e.Key == Key.Right)
                        {
                            xMoveLenInPos = quantizeLenInPos;
                        }
                        else if (e.Key == Key.Up)
                        {
                            yMoveStepOfKeyIndex = 1;
                        }
                        else
                        {
                            yMoveStepOfKeyIndex = -1;
                        }
                        EditWinController.Instance.MoveSelectedNotes(xMoveLenInPos, yMoveStepOfKeyIndex);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// While playing with the vibrato editor's pen input, playback stops instead of pausing.
        /// </summary>
        private void PlayOrPause()
        {
            if (IsPlaying())
            {
                if (AppController.Instance.AppStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview)
                {
                    // In vibrato edit preview playback is stopped; any other play is paused.
                    PlayControllerMgr.StopPlay();
                }
                else
                {
                    PlayControllerMgr.Pause();
                }
            }
            else
            {
                PlayHelper.DoPlay();
            }
        }

        private void SetSoundFilterCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when stopped, with an active singing track, and outside vibrato edit
            // preview. It also refreshes the filter check marks each time WPF requeries it, so
            // they follow the active track.
            e.CanExecute =
                !IsPlaying() &&
                AppController.Instance.GetActiveSingingTrack() != null &&
                AppController.Instance.AppStatus.LineParamInputMode != LineParamInputMode.VibratoEditPreview;

            CheckSoundFilterMenuItems();
        }

        private void SetSoundFilterCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void SoundFilterClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // The Tag holds the index set in InitSoundFilterMenuItems; a Tag that does not
                // parse leaves filterIndex at 0, the first preset.
                int.TryParse(menuItem.Tag.ToString(), out var filterIndex);
                var preset = ValidReverbPresets.Presets[filterIndex];
                TrackWinController.Instance.SetReverbPresetValueForActiveSingingTrack(preset);
            }
        }

        /// <summary>
        /// Builds one menu item per name in ValidReverbPresets.Names with its index as Tag; Names
        /// and Presets are read as parallel lists, so item i applies Presets[i].
        /// </summary>
        private void InitSoundFilterMenuItems()
        {
            var filterNames = ValidReverbPresets.Names;
            for (var i = 0; i < filterNames.Count; i++)
            {
                MenuItem menuItem = new MenuItem()
                {
                    Header = filterNames[i],
                    Tag = i
                };
                menuItem.Click += SoundFilterClicked;
                trackFilterMenuItem.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Checks the item whose index matches the active track's preset; IndexOf gives -1 when
        /// that preset is not in Presets, leaving every item unchecked. Items are read by position,
        /// so the menu must hold just the items added by InitSoundFilterMenuItems, in that order.
        /// </summary>
        private void CheckSoundFilterMenuItems()
        {
            var filterNames = ValidReverbPresets.Names;
            var validPresetIndex =
                ValidReverbPresets.Presets.IndexOf(TrackWinController.Instance.GetValidReverbPresetOfActiveSingingTrack());
            for (int i = 0; i < filterNames.Count; i++)
            {
                MenuItem menuItem = trackFilterMenuItem.Items[i] as MenuItem;
                menuItem.IsChecked = i == validPresetIndex;
            }
        }

        private void SetSingMethod_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Setting the sing method needs a selected note, stopped playback and note edit mode.
            e.CanExecute = EditWinController.Instance.HasSelectedNote() && 
                                !IsPlaying() && 
                                AppController.Instance.AppStatus.EditMode == EditMode.EditNote;
        }

        private void SetSingMethod_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void SetNoteHeadTagSilCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Head tags apply to the selected notes and need note mode with playback stopped;
            // DeleteHeadTagCommand clears them with NoTag and only needs a selection.
            e.CanExecute = IsNotPlayingAndInNoteEditMode() && EditWinController.Instance.HasSelectedNote();
        }

        private void SetNoteHeadTagSilCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.SilTag);
        }

        private void SetNoteHeadTagSpCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode() && EditWinController.Instance.HasSelectedNote();
        }

        private void SetNoteHeadTagSpCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.SpTag);
        }

        private void QuitMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            SelectingController.Instance.DeleteSelectedElems();
        }

        private void ImportScoreFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode();
        }

        private void ImportScoreFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MainMenu_File_ImportScoreFile();
        }

        private void AIInteractiveSetting_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's check state after the click is stored as the new setting.
            PreferenceController.Instance.ChangeAIInteractiveSetting(AIInteractiveSetting.IsChecked);
        }

        private void ExportAllTrackAsMp3FileCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportAllTrackAsMp3FileCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Login is checked first, then the system version: mp3 export needs a system newer
            // than Windows 7, otherwise a message is shown instead.
            if (ValidateForExportingAudio())
            {
                if (SystemVersionHelper.IsSystemHigherThanWin7())
                {
                    MainMenu_File_ExportAllAsOneMp3FileAsync(false);
                }
                else
                {
                    MessageBox.Show("Win8以下的操作系统不支持MP3导出功能");
                }
            }
        }
        private void ExportAllTrackAsMp348kHzFileCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportAllTrackAsMp348kHzFileCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateForExportingAudio())
            {
                if (SystemVersionHelper.IsSystemHigherThanWin7())
                {
                    MainMenu_File_ExportAllAsOneMp3FileAsync(true);
                }
                else
                {
                    MessageBox.Show("Win8以下的操作系统不支持MP3导出功能");
                }
            }
        }
        private void MenuItem_SettingPitchName(object sender, RoutedEventArgs e)
        {
            var appMod = AppController.Instance.AppModel;
            // The dialog starts from the model's current key-name setting; only a DialogResult of
            // true writes the new values back.
            PitchNameSettingDlg dlg =
                new PitchNameSettingDlg(appMod.IsNumerialKeyName, appMod.FirstNumerialKeyNameAtIndex);
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            if (dlg.DialogResult != null && (bool) dlg.DialogResult)
            {
                AppController.Instance.SetKeyNameSetting(dlg.IsNumerialKeyName, dlg.FirstNumerialKeyAtIndex);
            }
        }

        private void SetAutoInsertSpCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode() && EditWinController.Instance.HasNoteInActiveSingingTrack();
        }

        private void SetAutoInsertSpCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // After AutoInsertSp the AI trigger controller is notified through
            // NotifySetAutoBreath.
            EditWinController.Instance.AutoInsertSp();
            AITriggerController.Instance.NotifySetAutoBreath();
        }

        private void ExportAllTrackAsWav48kHzCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ExportAllTrackAsWav48kHzCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateForExportingAudio())
            {
                MainMenu_File_ExportAllAsOneWaveFile(true);
            }
        }

        /// <summary>
        /// Returns true only when already logged in. Answering Yes starts DoLogin but the result is
        /// still false, so the export must be started again after logging in.
        /// </summary>
        private bool ValidateForExportingAudio()
        {
            var isLegal = false;

            if (UserController.Instance.IsLogin)
            {
                isLegal = true;
            }
            else if (MessageBox.Show("导出音频需登录后才可使用，是否前往登录？", "",
                         MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                UserController.Instance.DoLogin();
            }

            return isLegal;
        }

        /// <summary>
        /// Offers to restore a backup left by an unexpected exit. Yes loads it and, when the
        /// current model has a file path, saves straight to that path; No deletes the backup.
        /// DoWorkWithBackupConfig runs in every case, whether a backup was found or not. Returns
        /// whether a backup was restored, which MainWindow_LoadedAsync uses to skip the start
        /// dialog.
        /// </summary>
        private bool TryRecoverBackupFile()
        {
            bool isRecovered = false;
            if (BackupController.Instance.DetectExistBackupFile(out IAppModel bakModel))
            {
                // The name in the prompt is the current model's file name, or the untitled label
                // when the model has no path.
                var fileName = System.IO.Path.GetFileName(AppController.Instance.AppModel.ProjectFilePath);
                var isNewModel = string.IsNullOrEmpty(fileName);
                fileName = isNewModel ? "新工程" : fileName;
                var answer = MessageBox.Show(string.Format("是否恢复上次意外退出时的备份文件[{0}]？", fileName), "发现备份文件",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (answer == MessageBoxResult.Yes)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    BackupController.Instance.RecoverBackupModel(bakModel);
                    AITriggerController.Instance.TriggerOpenProjectFinishedEvent();
                    isRecovered = true;

                    if(!isNewModel)
                    {
                        MainMenu_File_Save();
                    }

                    Mouse.OverrideCursor = null;
                }
                else
                {
                    BackupController.Instance.DeleteBackupFile(); // delete backup
                }
            }

            BackupController.Instance.DoWorkWithBackupConfig();
            return isRecovered;
        }

        private void EditAllLyricsCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode();
        }

        private void EditAllLyricsCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetLyricsHelper.SetLyricFromFirstNote();
        }

        private void EditLyricFromSelectedNoteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode() && EditWinController.Instance.HasSelectedNote();
        }

        private void EditLyricFromSelectedNoteCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetLyricsHelper.SetLyricFromFirstSelectedNote();
        }

        private void SelectSelectingToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SelectSelectingToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Arrow);
        }

        private void SelectPencilToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void SelectPencilToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Pencil);
        }

        private void PreferenceSettingCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void PreferenceSettingCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PreferenceSettingDialog dialog = new PreferenceSettingDialog();
            dialog.ShowDialog();
            e.Handled = true;
        }

        private void FeedbackCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void FeedbackCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The connection test runs first; without a local connection a message is shown and
            // DoFeedback is not called.
            if (!LocalConnectionHelper.IsLocalConnectionAvailable())
            {
                System.Windows.MessageBox.Show("抱歉，网络未连接，我们无法收到您的反馈。请检查网络设置，并稍后重试。", ToolConstValues.AppName);
                return;
            }

            FeedbackController.Instance.DoFeedback();
            e.Handled = true;
        }

        /// <summary>
        /// Returns the element's rectangle in maskBoard coordinates: its own bounds at (0, 0) with
        /// its actual size, transformed into maskBoard. E.g. a 200 x 100 element placed 50 px right
        /// of maskBoard's origin gives (50, 0, 200, 100).
        /// </summary>
        private WPF.Rect GetViewRectInWindow(FrameworkElement view)
        {
            Rect viewBounds = new Rect();
            viewBounds.X = 0;
            viewBounds.Y = 0;
            viewBounds.Width = view.ActualWidth;
            viewBounds.Height = view.ActualHeight;
            GeneralTransform viewInWindow = view.TransformToVisual(this.maskBoard);
            return viewInWindow.TransformBounds(viewBounds);
        }

        private void UserGuidanceCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void UserGuidanceCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DoUserGuidance();
            e.Handled = true;
        }

        /// <summary>
        /// Like the other project-replacing actions it asks to save and stops on Cancel; otherwise
        /// it sets the track and edit rows to a 1:2 split, starts the new-user guide and counts it
        /// as a new project in the title.
        /// </summary>
        private void DoUserGuidance()
        {
            MessageBoxResult saveResult = MessageBoxResult.Yes;
            if (!HistoryMgr.Instance.IsOnSavePoint())
            {
                saveResult = SaveCurrentChanges("将要进入新手引导, 是否保存当前工程？");
            }

            if (saveResult != MessageBoxResult.Cancel)
            {
                AdjustGridRowHeight(1,2);
                GuidanceController.Instance.StartNewUserGuiding();
                ++newProjectCount;
                RefreshMainWindowTitle();
            }
        }

        private void ShowHotKeyListCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void ShowHotKeyListCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HotKeyIntroWindow window = new HotKeyIntroWindow();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Replaces rows 2 and 4 of mainGrid with new star-sized rows; with weights 1 and 2 the
        /// edit row gets twice the track row's share. The edit row keeps a MinHeight of 3.
        /// </summary>
        private void AdjustGridRowHeight(double trackWinHeightWeight, double editWinHeightWeight)
        {
            mainGrid.RowDefinitions[2] = new RowDefinition() { Height = new GridLength(trackWinHeightWeight, GridUnitType.Star) };
            mainGrid.RowDefinitions[4] = new RowDefinition() { Height = new GridLength(editWinHeightWeight, GridUnitType.Star), MinHeight = 3 };
        }


        private void SelectSampleCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        /// <summary>
        /// Nothing happens unless a sample name comes back from the window; then the save question,
        /// a 1:2 row split and the sample guide follow, under a wait cursor.
        /// </summary>
        private void SelectSampleCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SampleSelectWindow sampleSelectWindow = new SampleSelectWindow();
            sampleSelectWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            sampleSelectWindow.Owner = this;
            sampleSelectWindow.ShowDialog();
            if (!string.IsNullOrEmpty(sampleSelectWindow.SelectedSampleName))
            {
                MessageBoxResult saveResult = MessageBoxResult.Yes;
                if (!HistoryMgr.Instance.IsOnSavePoint())
                {
                    saveResult = SaveCurrentChanges("将要打开范例, 是否保存当前工程？");
                }

                if (saveResult != MessageBoxResult.Cancel)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    AdjustGridRowHeight(1, 2);
                    GuidanceController.Instance.StartSampleGuiding(sampleSelectWindow.SelectedSampleName);

                    RefreshMainWindowTitle();
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void InsertSingTrackCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsNotPlayingAndInNoteEditMode();
        }

        /// <summary>
        /// The singer comes from the default or the dialog; when the dialog closes without a
        /// choice, aiSingerId stays null and is still passed to AddSingingTrack.
        /// </summary>
        private void InsertSingTrackCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string aiSingerId = null;
            if (string.IsNullOrEmpty(AppController.Instance.AppConfig.DefaultAISingerId))
            {
                AISingerSelectDialog dialog = new AISingerSelectDialog(null);
                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.ShowDialog();
                var context = dialog.DataContext as AISingerSelectViewModel;
                if (context.SelectedSinger != null)
                {
                    aiSingerId = context.SelectedSinger.Id;
                }
            }
            else
            {
                aiSingerId = AppController.Instance.AppConfig.DefaultAISingerId;
            }
            TrackWinController.Instance.AddSingingTrack(aiSingerId);
        }

        private void RecentEvent_Click(object sender, RoutedEventArgs e)
        {
            LogController.Instance.LogEnterRecentEvent_fromMenu();
            RecentEventHelper.OpenRecentEventUrl();
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog aboutDialog = new AboutDialog();
            aboutDialog.ShowDialog();
        }

        private void AudioDeviceSettingCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void AudioDeviceSettingCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The same device setup that startup runs when the wave-out device check fails.
            PlayHelper.SetWaveOutDeviceForPlayController();
        }

        void SwapCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SwapParamType();
        }

        void Swap_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Swapping the parameter type is offered only in parameter edit mode.
            e.CanExecute = AppController.Instance.AppStatus.EditMode == EditMode.EditParam;
        }

        /// <summary>
        /// Toggles between playing the voice and the piano (Shift+W).
        /// </summary>
        void SetPlayModeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var targetMode =
                AppController.Instance.AppStatus.PlayMode == PlayMode.Singing ? PlayMode.Piano : PlayMode.Singing;
            AppController.Instance.SetPlayMode(targetMode);
        }
        void SetPlayModeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsPlaying();
        }

        private void SetEditModeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles directly, without the overlap check that MainMenu_Edit_ChangeMode makes
            // before leaving note mode; the command is always enabled.
            var targetMode = AppController.Instance.AppStatus.EditMode == EditMode.EditNote ? EditMode.EditParam : EditMode.EditNote;
            AppController.Instance.SetEditMode(targetMode);
        }
        void SetEditModeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void DeleteHeadTagCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.NoTag);
        }

        void DeleteHeadTagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
        }

        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            UserController.Instance.DoLogout();
        }

        /// <summary>
        /// Shift with a letter key, matched only while no TextBox has the focus, where the key
        /// types a capital.
        /// </summary>
        private class ShiftLetterGesture : InputGesture
        {
            /// <summary>
            /// The letter to match; the modifier keys are checked separately in Matches.
            /// </summary>
            private readonly Key _key;

            public ShiftLetterGesture(Key key)
            {
                _key = key;
            }

            public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
            {
                // Keyboard.Modifiers must equal Shift exactly, so adding Ctrl or Alt makes the
                // gesture not match and the key goes on to other bindings.
                return inputEventArgs is KeyEventArgs keyEventArgs && keyEventArgs.Key == _key
                    && Keyboard.Modifiers == ModifierKeys.Shift && !(Keyboard.FocusedElement is TextBox);
            }
        }
    }
}
