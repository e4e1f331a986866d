/*
 * Hosts the parameter editing boards over the piano roll and decides which of its two scroll
 * viewers is shown. Most subscribed app events (tool type, edit mode, edit parameter type, line
 * input mode, preview type) lead to UpdateParamsViewsState. That method hides everything first and
 * then shows parts again based on the current app status. Playback changes only toggle hit
 * testing. A right-click builds a new context menu whose three commands switch the pitch curve
 * input mode through AppController. UpdateView keeps the inner grids the size of the piano roll
 * and scrolls both viewers to the same offsets.
 */
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Module.EditWin.ParamBoard
{
    /// <summary>
    /// ParamContainer.xaml 的交互逻辑
    /// </summary>
    public partial class ParamContainer : UserControl
    {
        /// <summary>
        /// Signal name sent through ViewSignalMgr.SendSignal, together with the scroll event args,
        /// whenever one of this control's two inner scroll viewers scrolls.
        /// </summary>
        public static readonly String PianoRollerScrollChanged = "pianoRoller_scrollChanged";

        /// <summary>
        /// These commands live as fields and are reused each time the menu is rebuilt; the bindings
        /// attached to each new menu connect them to the handlers at the end of the class.
        /// </summary>
        private readonly RoutedCommand _freeDrawCmd = new RoutedCommand();
        private readonly RoutedCommand _controlPointCmd = new RoutedCommand();
        private readonly RoutedCommand _vibratoSelectCmd = new RoutedCommand();

        /// <summary>
        /// Set only by SetPreviewMode. When true, UpdateParamsViewsState uses the preview rules in
        /// UpdatePreviewView and the right-click menu is suppressed.
        /// </summary>
        private Boolean IsPreviewMode { get; set; }

        public ParamContainer()
        {
            InitializeComponent();

            // 事件监听。
            AppController.ChangeToolTypeEvent += AppController_ChangeToolTypeEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
            AppController.ChangePreviewParamType += AppController_ChangePreviewParamType;

            this.MouseRightButtonDown += ParamContainer_MouseRightButtonDown;

            // Initial sync, so that visibility already matches the app status before any event
            // fires.
            UpdateParamsViewsState();
        }
 
        private void PlayController_ChangePlaybackStatusEvent(Object sender, ToolEventArgs e)
        {
            // Hit testing is turned back on first, so the control becomes interactive again on any
            // status change that is not to playing.
            this.IsHitTestVisible = true;
            if (AppController.Instance.IsPlaying())
            {
                this.IsHitTestVisible = false;
            }
        }

        private void AppController_ChangeEditModeEvent(Object sender, ToolEventArgs e)
        {
            UpdateParamsViewsState();
        }

        private void AppControllerChangeEditParamType(Object sender, ToolEventArgs e)
        {
            UpdateParamsViewsState();
        }

        private void AppController_ChangeCurveParamInputMode(Object sender, ToolEventArgs e)
        {
            UpdateParamsViewsState();
        }

        private void AppController_ChangeToolTypeEvent(Object sender, ToolEventArgs e)
        {
            UpdateParamsViewsState();
        }

        private void PianoRoller_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            // Only scroll events raised by this control's own viewers are forwarded. Setting
            // Handled stops them from bubbling further to ancestors, while scroll events from
            // other sources keep bubbling.
            if (Object.Equals(e.OriginalSource, scrollViewAboveLineParams)
                || Object.Equals(e.OriginalSource, scrollViewBelowLineParams))
            {
                // view之间信号传递过程中，不向上冒泡当前事件。
                ViewSignalMgr.SendSignal(this, PianoRollerScrollChanged, e);
                e.Handled = true;
            }
        }

        private void AppController_ChangePreviewParamType(Object sender, ToolEventArgs e)
        {
            UpdateParamsViewsState();
        }

        /// <summary>
        /// Called only in preview mode, after UpdateParamsViewsState has hidden everything. It
        /// shows the control and the lower viewer only when editing parameters and the preview type
        /// differs from the edit type and is not Power. For example, editing Pitch while previewing
        /// Phone shows the lower viewer. The upper viewer is never shown in preview mode.
        /// </summary>
        private void UpdatePreviewView()
        {
            IAppStatus appStatus = EditWinController.Instance.AppStatus;
            if (appStatus.EditMode != EditMode.EditParam
                || appStatus.PreviewParamType == appStatus.EditParamType
                || appStatus.PreviewParamType == ParamType.Power)
            {
                // 当为歌词模式或编辑类型为预览类型时，不显示预览。
                return;
            }
            Visibility = Visibility.Visible;
            scrollViewBelowLineParams.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 绘制参数区域鼠标右键弹出菜单。
        /// 在该区域可以切换到不同的曲线输入模式（自由手绘，锚点模式）。
        /// </summary>
        private void ParamContainer_MouseRightButtonDown(Object sender, MouseButtonEventArgs e)
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (AppController.Instance.IsPlaying() 
                || appStatus.EditParamType != ParamType.Pitch
                || IsPreviewMode)
            {
                // Clearing the menu set by an earlier right-click keeps it from opening during
                // playback, outside pitch editing, or in preview mode.
                paramGrid.ContextMenu = null;
                return;
            }

            // The menu is rebuilt on every right-click, so the checked marks reflect the input
            // mode at that moment.
            ContextMenu cm = new ContextMenu();
            cm.Items.Add(new MenuItem { Header = "自由手绘", Command = _freeDrawCmd, IsChecked = appStatus.LineParamInputMode == LineParamInputMode.Default});
            cm.Items.Add(new MenuItem { Header = "锚点模式", Command = _controlPointCmd, IsChecked = appStatus.LineParamInputMode == LineParamInputMode.ControlPoint});
            // The vibrato item is shown checked for both vibrato modes (select and preview), though
            // choosing it always sets VibratoEditSelect.
            cm.Items.Add(new MenuItem { Header = "颤音编辑", Command = _vibratoSelectCmd, IsChecked = appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview || appStatus.LineParamInputMode == LineParamInputMode.VibratoEditSelect});
            // The bindings sit on the menu itself, so commands raised by its items are handled as
            // they route up through the menu.
            cm.CommandBindings.Add(
                new CommandBinding(_freeDrawCmd,
                    new ExecutedRoutedEventHandler(FreeDrawCmd_Executed),
                    new CanExecuteRoutedEventHandler(FreeDrawCmd_CanExecute)));
            cm.CommandBindings.Add(
                new CommandBinding(_controlPointCmd,
                    new ExecutedRoutedEventHandler(ControlPointCmd_Executed),
                    new CanExecuteRoutedEventHandler(ControlPointCmd_CanExecute)));
            cm.CommandBindings.Add(
                new CommandBinding(_vibratoSelectCmd,
                    new ExecutedRoutedEventHandler(VibratoSelectCmd_Executed),
                    new CanExecuteRoutedEventHandler(VibratoSelectCmd_CanExecute)));
            paramGrid.ContextMenu = cm;
        }

        /// <summary>
        /// Central refresh for most subscribed events. Because everything is hidden first, each
        /// branch only has to turn parts on. The lower viewer appears for Phone, for Power, or for
        /// Pitch in VibratoEditSelect. The upper viewer appears for Pitch in ControlPoint or
        /// VibratoEditPreview, or when the eraser tool is active. For example, Pitch with the
        /// eraser in Default mode shows only the upper viewer, and Pitch in VibratoEditSelect with
        /// the eraser shows both.
        /// </summary>
        private void UpdateParamsViewsState()
        {
            IAppStatus appStatus = EditWinController.Instance.AppStatus;
            Visibility = Visibility.Hidden;
            scrollViewBelowLineParams.Visibility = Visibility.Hidden;
            scrollViewAboveLineParams.Visibility = Visibility.Hidden;

            if (IsPreviewMode)
            {
                UpdatePreviewView();
                return;
            }

            if (appStatus.EditMode == EditMode.EditParam)
            {
                Visibility = Visibility.Visible;
                // 横向直线参数
                // 歌词、气泡和颤音框选共用一个面板。
                if (appStatus.EditParamType == ParamType.Phone
                    || (appStatus.EditParamType == ParamType.Pitch &&
                          appStatus.LineParamInputMode == LineParamInputMode.VibratoEditSelect)
                    || appStatus.EditParamType == ParamType.Power
    )
                {
                    scrollViewBelowLineParams.Visibility = Visibility.Visible;
                }

                // 纵向参数直线参数
                // 锚点模式和直接手绘+擦除模式可见。
                if (appStatus.EditParamType == ParamType.Pitch)
                {
                    if (appStatus.LineParamInputMode == LineParamInputMode.ControlPoint
                        || appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview
                        || appStatus.ToolType == ToolType.Eraser
)
                    {
                        scrollViewAboveLineParams.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the piano roll's size in pixels. Offsets are computed as pixels per position times
        /// EditAreaPosOffset, and key height times EditAreaKeyOffset. For example, 0.5 px per
        /// position with offset 960 gives x = 480, and 12 px keys with key offset 20 give y = 240.
        /// Both viewers receive the same offsets so they stay aligned with the piano roll.
        /// </summary>
        public void UpdateView(Double pianoRollerHeightPix, Double pianoRollerWidthPix)
        {
            // 横纵向参数面板逻辑坐标尺寸适配钢琴框。
            gridInScrollAboveLineParams.Height = pianoRollerHeightPix;
            gridInScrollAboveLineParams.Width = pianoRollerWidthPix;
            gridInScrollBelowLineParams.Height = pianoRollerHeightPix;
            gridInScrollBelowLineParams.Width = pianoRollerWidthPix;

            Double keyHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            Double posPixRate = EditWinController.Instance.GetPianoRollerPixPerPos();
            IAppStatus appStatus = EditWinController.Instance.AppStatus;
            Double x = posPixRate * appStatus.EditAreaPosOffset;
            Double y = keyHeightInPix * appStatus.EditAreaKeyOffset;

            scrollViewAboveLineParams.ScrollToHorizontalOffset(x);
            scrollViewAboveLineParams.ScrollToVerticalOffset(y);
            scrollViewBelowLineParams.ScrollToHorizontalOffset(x);
            scrollViewBelowLineParams.ScrollToVerticalOffset(y);
        }

        /// <summary>
        /// 设置为预览模式，预览模式不会允许自由绘制。
        /// </summary>
        public void SetPreviewMode()
        {
            // 设置相关控件为预览模式。
            IsPreviewMode = true;
            // Each child board carries its own preview flag (paramBoard through a method).
            // Visibility is not recomputed here; the next subscribed event applies the preview
            // rules.
            phoneBoard.IsPreviewMode = true;
            vibratoBtnBoard.IsPreviewMode = true;
            paramBoard.SetPreviewMode();
            smoothPitchCurveNodeBoard.IsPreviewMode = true;
            vibratoEditPreviewBoard.IsPreviewMode = true;
            eraserSelectBoard.IsPreviewMode = true;
        }

        private void FreeDrawCmd_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // All three menu commands are disabled while playback status is Playing.
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void FreeDrawCmd_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // Default is the mode behind the free-hand drawing item.
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.Default);
        }

        private void ControlPointCmd_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void ControlPointCmd_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.ControlPoint);
        }

        private void VibratoSelectCmd_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void VibratoSelectCmd_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            // This always selects VibratoEditSelect, even though the menu item also shows as
            // checked in VibratoEditPreview.
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.VibratoEditSelect);
        }
    }
}
