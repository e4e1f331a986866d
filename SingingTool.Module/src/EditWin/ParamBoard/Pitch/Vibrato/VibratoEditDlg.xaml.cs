/*
 * Edits a private copy of a vibrato style: its amplitude and frequency curves and its anti-phase
 * flag. Each change is pushed to VibratoParamController through RefreshEditingVibrato, and the
 * copy is written to the edited notes only when OK is pressed. The constructor copies the given
 * style and subscribes to static controller events, and Closed unsubscribes them and restores the
 * app's edit and input modes. Loaded binds both curve views to point managers over the copy's
 * lines and picks a preset. As preset source, the dialog lists, adds, deletes and selects vibrato
 * presets by name or index, and it refuses changes to the default preset through an exception
 * shown in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using SingingTool.Controller;
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Preset;
using SingingTool.Module.Common;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato {
    /// <summary>
    /// VibratoEditDlg.xaml 的交互逻辑
    /// </summary>
    public partial class VibratoEditDlg : Window, IViewSignalReceiver, IPresetSource {

        /// <summary>
        /// Get-only, so it is never reassigned; outside styles and presets are brought in with
        /// Clone rather than by assigning a reference. The point managers created in Loaded read
        /// their lines from this instance.
        /// </summary>
        VibratoStyle EditingVibratoStyle { get; } = new VibratoStyle();

        #region 构造方法

        public VibratoEditDlg(VibratoStyle editingVibrato) {
            InitializeComponent();

            // Copied before Loaded runs, so the curve-length check and the point managers in
            // Loaded see the caller's style.
            EditingVibratoStyle.Clone(editingVibrato);

            // These are static events, so the dialog stays referenced by them until Closed removes
            // every handler; a closed dialog would otherwise keep reacting to controller events.
            Closed += VibratoEditDlg_Closed; ;
            Loaded += VibratoEditDlg_Loaded;
            PreviewKeyDown += VibratoEditDlg_PreviewKeyDown;

            //播放，更新播放状态事件
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
            //编辑参数，更新编辑中颤音事件
            VibratoParamController.ChangeEditingVibratoStyleEvent += VibratoParamController_ChangeEditingVibratoStyleEvent;
            //修改编辑模式
            AppController.ChangeEditModeEvent += AppController_ChangeEditMode;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            //编辑方式
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
        }

        #endregion

        #region 事件处理 - 响应控制器或模块消息

        /// <summary>
        /// Copies the controller's current editing vibrato back into the dialog, so changes made
        /// elsewhere show up in the curves.
        /// </summary>
        private void VibratoParamController_ChangeEditingVibratoStyleEvent(object sender, ToolEventArgs e) {
            EditingVibratoStyle.Clone(VibratoParamController.Instance.EditingVibrato);
            //更新视图
            freqLineView.UpdateView();
            ampLineView.UpdateView();
        }

        /// <summary>
        /// This handler and the next two close the dialog as soon as the app leaves note-free,
        /// pitch, vibrato-preview editing: note mode here, a non-pitch parameter type or another
        /// line input mode below.
        /// </summary>
        private void AppController_ChangeEditMode(object sender, ToolEventArgs e) {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (IsLoaded && appStatus.EditMode == EditMode.EditNote) {
                //当前是音符编辑时，关闭对话框
                //注意该方法也会在对话框初始化设置时调用，所以需要IsLoaded判断
                Close();
            }
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e) {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (IsLoaded && appStatus.EditParamType != ParamType.Pitch) {
                //当前是非音高参数编辑时，关闭对话框
                //注意该方法也会在对话框初始化设置时调用，所以需要IsLoaded判断
                Close();
            }
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e) {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (IsLoaded && appStatus.LineParamInputMode != LineParamInputMode.VibratoEditPreview) {
                //当前是非铅笔工具时，关闭对话框
                //注意该方法也会在对话框初始化设置时调用，所以需要IsLoaded判断
                Close();
            }
        }

        #endregion

        #region 事件处理 - 窗口级事件

        /// <summary>
        /// Space toggles playback anywhere in the dialog unless a TextBox has focus, so spaces can
        /// still be typed; marking it Handled keeps the key from also reaching the focused control.
        /// </summary>
        private void VibratoEditDlg_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Space) {
                //排除在文本输入框中的情况
                if (Keyboard.FocusedElement is System.Windows.Controls.TextBox) {
                    return;
                }
                //未获得焦点的快捷键
                if (AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing) {
                    PlayControllerMgr.StopPlay();
                } else {
                    PlayHelper.DoPlay();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// While playing, the parameter panel and OK/Cancel are disabled so the style cannot be
        /// changed or committed mid-playback; the play button stays enabled and acts as stop.
        /// </summary>
        private void PlayController_ChangePlaybackStatusEvent(object sender, ToolEventArgs e) {
            //改变播放按钮状态
            if (AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing) {
                SetUIEnableState(false);
                playBtn.Content = "停止";
            } else {
                SetUIEnableState(true);
                playBtn.Content = "试听";
            }
        }
        private void SetUIEnableState(bool isEnable) {
            paramPanel.IsEnabled = isEnable;
            OkBtn.IsEnabled = isEnable;
            cancelBtn.IsEnabled = isEnable;
        }

        /// <summary>
        /// Curve editing works on the copy's own AmpLine and FreqLine objects. selIndex stays -1
        /// (no preset) unless both curves have fewer than three points. For example, an amp line of
        /// 2 points and an empty freq line select the default preset and clone it over the copy.
        /// </summary>
        private void VibratoEditDlg_Loaded(object sender, RoutedEventArgs e) {
            //初始化曲线视图
            VibratoControlPointMgr ampPointMgr = new VibratoControlPointMgr {
                EditingLineParam = EditingVibratoStyle.AmpLine
            };
            ampLineView.SetPointMgr(ampPointMgr);
            VibratoControlPointMgr freqPointMgr = new VibratoControlPointMgr {
                EditingLineParam = EditingVibratoStyle.FreqLine
            };
            freqLineView.SetPointMgr(freqPointMgr);
            int selIndex = -1;
            if (EditingVibratoStyle.AmpLine.Length() < 3 &&
                EditingVibratoStyle.FreqLine.Length() < 3) {
                //曲线控制点不足时，默认选中默认预设
                selIndex = VibratoPresetController.Instance.GetIndexOfDefaultPreset();
            }
            // Even with -1, SelectionChanged pushes the copy to the controller, redraws both
            // curves and syncs the anti-phase box.
            SelectionChanged(selIndex);

            presetView.PresetSource = this;

            PhaseCheckBox.IsChecked = EditingVibratoStyle.IsAntiPhase;
        }

        /// <summary>
        /// Handlers are removed first, so the mode changes below cannot re-enter the close
        /// handlers. Coming from note mode, only the input mode is reset; otherwise the app returns
        /// to parameter editing, leaves vibrato preview input and gives focus back to the main
        /// window.
        /// </summary>
        private void VibratoEditDlg_Closed(object sender, EventArgs e) {
            FastPlayController.ChangePlaybackStatusEvent -= PlayController_ChangePlaybackStatusEvent;
            VibratoParamController.ChangeEditingVibratoStyleEvent -= VibratoParamController_ChangeEditingVibratoStyleEvent;
            AppController.ChangeEditModeEvent -= AppController_ChangeEditMode;
            AppController.ChangeEditParamType -= AppControllerChangeEditParamType;
            AppController.ChangeLineParamInputMode -= AppController_ChangeLineParamInputMode;
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.EditMode == EditMode.EditNote) {
                //退出到选区编辑模式
                AppController.Instance.SetLineParamInputMode(LineParamInputMode.VibratoEditSelect);
            } else {
                //退出到音高编辑模式
                AppController.Instance.SetEditMode(EditMode.EditParam);
                //如果仍处于编辑线段状态，取消
                if (appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview) {
                    AppController.Instance.SetLineParamInputMode(LineParamInputMode.VibratoEditSelect);
                }
                //并将鼠标焦点设置给主窗口
                Application.Current.MainWindow.Focus();
            }
        }
        #endregion

        #region 内部功能区 - 颤音参数

        /// <summary>
        /// Refreshes only the controller's editing vibrato; the notes are not changed until
        /// OkBtn_Click.
        /// </summary>
        private void UpdateVibratoInner() {
            VibratoParamController.Instance.RefreshEditingVibrato(EditingVibratoStyle);
        }

        #endregion

        #region 接口实现区  -- 视图信号处理中心
        /// <summary>
        /// 参见<see cref="IViewSignalReceiver.HandleViewSignal(string, object, object)"/>
        /// ，本对话框接受的消息：
        /// 来自<see cref="ControlPointBoard.ControlPointUpdatedSignal">控制点板的原始消息</see>
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data) {
            // Any other signal is ignored but still reported as handled.
            if (signalName.Equals(ControlPointBoard.ControlPointUpdatedSignal)) {
                UpdateVibratoInner();
            }
            return true;
        }

        #endregion

        #region 界面事件处理区

        /// <summary>
        /// Cancel only closes, so the notes keep their old vibrato, although the controller's
        /// editing vibrato already holds the intermediate edits pushed by UpdateVibratoInner.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            VibratoParamController.Instance.UpdateEditingNotesVibrato(EditingVibratoStyle);
            Close();
            PlayControllerMgr.StopPlay();
        }

        private void PlayBtn_Click(object sender, RoutedEventArgs e) {
            if (AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing) {
                PlayControllerMgr.StopPlay();
                return;
            }
            PlayHelper.DoPlay();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        #endregion

        #region 预设功能区
        /// <summary>
        /// 参见<see cref="IPresetSource.GetPresetCollection"/>
        /// </summary>
        /// <returns>预设体目录</returns>
        public ObservableCollection<string> GetPresetCollection() {
            // Builds a new collection on each call, so later preset changes appear only when it is
            // requested again.
            return new ObservableCollection<string>(
                VibratoPresetController.Instance.VibratoPresetList.Select(x => x.Name));
        }

        /// <summary>
        /// 参见<see cref="IPresetSource.SelectedPresetIndex"/>
        /// </summary>
        public int SelectedPresetIndex { get; private set; }


        /// <summary>
        /// 参见<see cref="IPresetSource.AddPreset(string)"/>
        /// </summary>
        /// <param name="name">预设体名称</param>
        public void AddPreset(string name) {
            // The default-preset check throws on purpose so that the catch below shows the
            // message. An existing name is removed and then appended, so overwriting moves the
            // preset to the end: with [A, B, C], adding A gives [B, C, A] and index 2.
            try {
                //检查是不是默认预设
                bool isDefaultPresetName = VibratoPresetController.Instance.IsDefaultPresetName(name);
                AssertDefaultPresetName(isDefaultPresetName, "禁止操作默认预设!");
                //生成参数预设体对象
                VibratoPresetInfo pInfo = GeneratePreset(name);
                //如果已存在，则删除，以尾部方式追加
                if (VibratoPresetController.Instance.IsPresetExists(name)) {
                    VibratoPresetController.Instance.RemovePresetInfo(name);
                }
                VibratoPresetController.Instance.AddPresetInfo(pInfo);
                SelectedPresetIndex = VibratoPresetController.Instance.GetIndexOfPreset(name);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK);
            }
        }


        /// <summary>
        /// 参见<see cref="IPresetSource.SelectionChanged(string)"/>
        /// </summary>
        /// <param name="name">预设体名称</param>
        public void SelectionChanged(string name) {
            //当发起该调用的是UI时，使用名称是最合适的，其次是根据索引值
            if (string.IsNullOrWhiteSpace(name)) {
                // A null or blank name leaves the selection and the copy unchanged.
                return;
            }
            SelectedPresetIndex = VibratoPresetController.Instance.GetIndexOfPreset(name);
            var pList = VibratoPresetController.Instance.VibratoPresetList;
            // If the index is outside the list, the copy is not replaced, but it is still pushed
            // and redrawn below.
            if (SelectedPresetIndex >= 0 &&
                SelectedPresetIndex < pList.Count) {
                EditingVibratoStyle.Clone(pList[SelectedPresetIndex].VibratoStyle);
            }
            //更新编辑界面
            UpdateVibratoInner();
            //更新视图
            freqLineView.UpdateView();
            ampLineView.UpdateView();
            PhaseCheckBox.IsChecked = EditingVibratoStyle.IsAntiPhase;
        }

        /// <summary>
        /// 参见<see cref="IPresetSource.DeletePreset(string)"/>
        /// </summary>
        /// <param name="name">预设名称</param>
        public void DeletePreset(string name) {
            try {
                //检查是不是默认预设
                bool isDefaultPresetName = VibratoPresetController.Instance.IsDefaultPresetName(name);
                AssertDefaultPresetName(isDefaultPresetName, "禁止对默认预设操作!");
                //对于不是默认预设的，直接删除预设项
                VibratoPresetController.Instance.RemovePresetInfo(name);
                // Only the selection is cleared; the curves being edited keep the deleted preset's
                // values.
                SelectedPresetIndex = -1;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK);
            }
        }

        private void CheckBoxChanged(object sender, RoutedEventArgs e) {
            //同步反相选项
            EditingVibratoStyle.IsAntiPhase = PhaseCheckBox.IsChecked.Value;
            //更新编辑界面
            UpdateVibratoInner();
            //更新视图
            freqLineView.UpdateView();
            ampLineView.UpdateView();
        }

        /// <summary>
        /// Throws when the condition is true, meaning the operation is forbidden.
        /// </summary>
        private void AssertDefaultPresetName(bool asserted, string message = "Assertion failed!") {
            if (asserted) {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Index-based selection used by Loaded; -1 or an out-of-range index keeps the current
        /// copy.
        /// </summary>
        private void SelectionChanged(int index) {
            SelectedPresetIndex = index;
            var pList = VibratoPresetController.Instance.VibratoPresetList;
            if (SelectedPresetIndex >= 0 &&
                SelectedPresetIndex < pList.Count) {
                EditingVibratoStyle.Clone(pList[SelectedPresetIndex].VibratoStyle);
            }
            //更新编辑界面
            UpdateVibratoInner();
            //更新视图
            freqLineView.UpdateView();
            ampLineView.UpdateView();
            PhaseCheckBox.IsChecked = EditingVibratoStyle.IsAntiPhase;
        }

        /// <summary>
        /// Stores a separate VibratoStyle filled by Clone, so the preset is a snapshot and not the
        /// dialog's live instance that keeps being edited.
        /// </summary>
        private VibratoPresetInfo GeneratePreset(string name) {
            VibratoStyle templateParam = new VibratoStyle();
            templateParam.Clone(EditingVibratoStyle);
            return new VibratoPresetInfo {
                Name = name,
                VibratoStyle = templateParam
            };
        }
        #endregion
    }
}
