/*
 * Panel that shows and changes the edit parameter type, the preview parameter type and the pitch
 * or line input mode. Subscribed app events lead to UpdateView, which copies the app status into
 * the combo boxes and decides whether the input-mode buttons show. Line input mode changes go to a
 * separate handler that only updates which radio button is checked. User actions write back
 * through AppController setters. Combo box indexes are cast directly to and from ParamType, so
 * item order must match the enum order.
 */
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SingingTool.Module.EditWin.ParamBoard
{
    /// <summary>
    /// ParamPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ParamPanel : UserControl
    {
        public ParamPanel()
        {
            InitializeComponent();

            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppController_ChangeEditParamType;
            AppController.ChangePreviewParamType += AppController_ChangePreviewParamType;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;

            // Initial sync with the current app status.
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditParamType(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void PlayController_ChangePlaybackStatusEvent(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangePreviewParamType(Object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// In parameter edit mode, the input-mode panel is hidden first and each check below may
        /// show it again. Both checks require that playback is not running. Pitch shows the panel
        /// together with the vibrato button. Line-kind types show the panel without the vibrato
        /// button. When a type passes both checks, the second block runs last and its settings win.
        /// </summary>
        private void UpdateView()
        {
            if (AppController.Instance.AppStatus.EditMode == EditMode.EditParam)
            {
                Visibility = Visibility.Visible;
                lineEditModePanel.Visibility = Visibility.Hidden;
                IAppStatus appStatus = AppController.Instance.AppStatus;
                // The enum value is used as the item index, for example the ParamType with value 2
                // selects the third item.
                paramTypeComboBox.SelectedIndex = (Int32)appStatus.EditParamType;
                linePreviewModeComboBox.SelectedIndex = (Int32)appStatus.PreviewParamType;
                // 设置自由画线、锚点或颤音模式。
                if (appStatus.EditParamType == ParamType.Pitch && !AppController.Instance.IsPlaying())
                {
                    lineEditModePanel.Visibility = Visibility.Visible;
                    vibratoSelectBtn.Visibility = Visibility.Visible;
                }

                // 歌词则没有该模式
                if (ParamTypeHelper.IsLineKind(appStatus.EditParamType) && !AppController.Instance.IsPlaying())
                {
                    lineEditModePanel.Visibility = Visibility.Visible;
                    vibratoSelectBtn.Visibility = Visibility.Collapsed;
                    if (appStatus.LineParamInputMode != LineParamInputMode.Default
                        && appStatus.LineParamInputMode != LineParamInputMode.ControlPoint)
                    {
                        // Any mode other than Default or ControlPoint is reset to Default, because
                        // the vibrato button is collapsed for these types.
                        AppController.Instance.SetLineParamInputMode(LineParamInputMode.Default);
                    }
                }
            }
            else
            {
                Visibility = Visibility.Hidden; // 歌词模式不显示该面板。
            }
        }

        /// <summary>
        /// DropDownClosed is used instead of SelectionChanged, so setting SelectedIndex in
        /// UpdateView does not feed back into AppController. Closing the list without a change
        /// still passes the same type again.
        /// </summary>
        private void paramTypeComboBox_DropDownClosed(Object sender, EventArgs e)
        {
            Int32 paramTypeIndex = paramTypeComboBox.SelectedIndex;
            AppController.Instance.SetEditParamType((ParamType)paramTypeIndex);
        }

        private void LineEditMode_Checked(Object sender, RoutedEventArgs e)
        {
            RadioButton radioBut = sender as RadioButton;
            if (radioBut == null)
            {
                return;
            }
            LineParamInputMode lineParamInputMode = LineParamInputMode.Default;
            // Matches the x:Name of the checked button. Any unmatched name falls back to Default,
            // as freeDrawBtn does.
            switch (radioBut.Name)
            {
                case "freeDrawBtn":
                    break;
                case "controlPointBtn":
                    lineParamInputMode = LineParamInputMode.ControlPoint;
                    break;
                case "vibratoSelectBtn":
                    lineParamInputMode = LineParamInputMode.VibratoEditSelect;
                    break;
        }
            AppController.Instance.SetLineParamInputMode(lineParamInputMode);
        }

        private void LinePreviewModeComboBox_DropDownClosed(Object sender, EventArgs e)
        {
            Int32 previewComboBoxIndex = linePreviewModeComboBox.SelectedIndex;
            AppController.Instance.SetPreviewParamType((ParamType)previewComboBoxIndex);
        }

        /// <summary>
        /// 因为切换模式可能性多，各处不进行单独事件监听和处理，统一监听事件刷新相关界面。
        /// </summary>
        private void AppController_ChangeCurveParamInputMode(Object sender, ToolEventArgs e)
        {
            // The vibrato preview mode checks no button, so the previously checked button stays
            // checked.
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.LineParamInputMode == LineParamInputMode.Default)
            {
                freeDrawBtn.IsChecked = true;
            }
            else if (appStatus.LineParamInputMode == LineParamInputMode.ControlPoint)
            {
                controlPointBtn.IsChecked = true;
            }
            else if (appStatus.LineParamInputMode == LineParamInputMode.VibratoEditSelect)
            {
                vibratoSelectBtn.IsChecked = true;
            }
        }

        /// <summary>
        /// Swapping is only done in parameter edit mode; otherwise a click does nothing.
        /// </summary>
        private void SwapParamModeBtn_Click(Object sender, RoutedEventArgs e)
        {
            if (AppController.Instance.AppStatus.EditMode == EditMode.EditParam)
            {
                AppController.Instance.SwapParamType();
            }
        }
    }
}
