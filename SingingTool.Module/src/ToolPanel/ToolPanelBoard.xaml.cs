/*
 * A toolbar control whose buttons, toggles and text readouts mirror the shared application state.
 * It changes that state through AppController, PlayControllerMgr, PlayRangeController and
 * QuantizeSettingController. The constructor seeds every control from defaults and then subscribes
 * to static controller events. Each handler re-reads the current state rather than using its event
 * arguments, so any change made elsewhere repaints the whole relevant group. The SetEditModeBtn,
 * SetPlayModeBtn and SetToolTypeBtn helpers both set their buttons and push the mode back to
 * AppController, so calling them also changes application state.
 */
using SingingTool.Controller;
using SingingTool.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.ToolPanel
{
    /// <summary>
    /// ToolPanelBoard.xaml 的交互逻辑
    /// </summary>
    public partial class ToolPanelBoard : UserControl
    {
        public ToolPanelBoard()
        {
            // Must run before anything else here, because every helper below touches controls that
            // InitializeComponent creates.
            InitializeComponent();

            var config = AppController.Instance.AppConfig;

            // These Set* calls write the defaults into AppController as well as the buttons, so
            // building the panel resets the edit mode, play mode and tool to EditNote, Singing and
            // Pencil.
            SetQuantizeBox(AppController.Instance.GetQuantize());
            SetEditModeBtn(EditMode.EditNote);
            SetPlayModeBtn(PlayMode.Singing);
            SetToolTypeBtn(ToolType.Pencil);
            SetPlayStopBtnWithPlayStatus();


            // historyMgrで発生するイベント
            SingingTool.Library.RedoUndo.HistoryMgr.ChangeRedoUndoEvent += HistoryMgr_ChangeRedoUndoEvent;

            // ChangePlaybackStatusEvent
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;
            // ChangeEditModeEvent
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeToolTypeEvent += AppController_ChangeToolTypeEvent;
            AppController.ChangePlayPosEvent += AppController_ChangePlayPosEvent;
            TempoController.TempoChangedEvent += TempoController_TempoChangedEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
            BaseController.QuantizeChangeEvent += BaseController_QuantizeChangeEvent;
            PlayRangeController.ChangePlayRangeFlagEvent += PlayRangeController_ChangePlayRangeFlagEvent;
            BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            // 演奏モード変更
            AppController.ChangePlayModeEvent += AppController_ChangePlayModeEvent;

            // sizeの割り合いを元に戻す
            this.SizeChanged += ToolPanelBoard_SizeChanged;

            // 初期化処理
            UpdateButtonStates();
            // Seeds the position, tempo and beat readout once; the handler ignores its arguments,
            // so null is acceptable here.
            AppController_ChangePlayPosEvent(null, null);
        }

        private void ToolPanelBoard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below this width both halves shrink by the same factor, e.g. ActualWidth 715 gives
            // scale 0.5. The left grid is pinned to its left edge and the right grid to its right
            // edge, so they shrink away from the middle.
            double baseWidth = 1430;
            if (this.ActualWidth < baseWidth)
            {
                double scale = this.ActualWidth / baseWidth;

                // 左側
                leftContainerGrid.RenderTransformOrigin = new Point(0, 0.5); // 左端中央を基準に
                leftContainerGrid.RenderTransform = new System.Windows.Media.ScaleTransform(scale, scale);

                // 右側
                rightContainerGrid.RenderTransformOrigin = new Point(1, 0.5); // 右端中央を基準に
                rightContainerGrid.RenderTransform = new System.Windows.Media.ScaleTransform(scale, scale);
            }
            else
            {
                // 通常時は変形なし
                leftContainerGrid.RenderTransform = null;
                rightContainerGrid.RenderTransform = null;
            }
        }

        // 演奏モード変更
        private void AppController_ChangePlayModeEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateButtonStates();
        }

        // 基本設定が変更された
        private void BaseController_ChangeAppModelEvent(object sender, Library.ToolEventArgs e)
        {
            // Reapplies the quantize label because a new app model may carry a different quantize
            // value.
            SetQuantizeBox(AppController.Instance.GetQuantize());
        }

        // 再生範囲フラグ変更
        private void PlayRangeController_ChangePlayRangeFlagEvent(object sender, Library.ToolEventArgs e)
        {
            UpdatePlayRangeBtns();
        }

        // Quantize情報を変更
        private void BaseController_QuantizeChangeEvent(object sender, Library.ToolEventArgs e)
        {
            // Quantize
            SetQuantizeBox(AppController.Instance.GetQuantize());
        }

        // beat info変更
        private void BeatController_BeatChangedEvent(object sender, Library.ToolEventArgs e)
        {
            UpdatePosTempoBeatInfo();
        }

        // テンポ変更
        private void TempoController_TempoChangedEvent(object sender, Library.ToolEventArgs e)
        {
            UpdatePosTempoBeatInfo();
        }

        // 再生位置、テンポ、拍子の情報を更新
        private void UpdatePosTempoBeatInfo()
        {
            int bar = 0, beat = 0, tick = 0;
            // The bar, beat and tick values are filled through the ref arguments and start at
            // zero.
            AppController.Instance.GetPlayCursorBarBeatPos(ref bar, ref beat, ref tick);

            string tickTxt = $"{tick.ToString()}";
            // Pads the tick to at least three digits: 7 becomes "007", 45 becomes "045", and 480
            // stays "480". Values of 1000 or more are not truncated.
            if(tick < 10){
                tickTxt = $"00{tick.ToString()}";
            }
            else if(tick < 100)
            {
                tickTxt = $"0{tick.ToString()}";
            }

            // 再生位置
            songPosTextBlock.Text = $"{(bar - 1).ToString()}:{beat.ToString()}:{tickTxt}";

            // テンポ
            tempoTextBlock.Text = AppController.Instance.GetTempoStringForPlayCursor();

            // 拍子
            beatTextBlock.Text = AppController.Instance.GetBeatStringForPlayCursor();
        }

        // 再生位置が変更された
        private void AppController_ChangePlayPosEvent(object sender, Library.ToolEventArgs e)
        {
            // The event comes before the status changes, so the readout follows once it has.
            Dispatcher.BeginInvoke(new Action(UpdatePosTempoBeatInfo));
        }

        /// <summary>
        /// Refreshes every state-driven control in one place; most event handlers here just call
        /// this.
        /// </summary>
        private void UpdateButtonStates()
        {
            // playStop
            SetPlayStopBtnWithPlayStatus();

            // ボタンの有効無効状態を更新

            var appStatus = AppController.Instance.AppStatus;
            // Only the Playing status counts as playing. In any other status, including a pause,
            // the undo, redo and flag buttons stay enabled.
            bool isPlaying = appStatus.PlaybackStatus == PlaybackStatus.Playing;


            // Redo
            redoBtn.IsEnabled = (isPlaying == false) && (!AppController.Instance.IsRedoListEmpty());
            // Undo
            undoBtn.IsEnabled = (isPlaying == false) && (!AppController.Instance.IsUndoListEmpty());

            // 範囲の範囲開始
            startFlagBtn.IsEnabled = isPlaying == false;
            // 範囲の範囲終了
            endFlagBtn.IsEnabled = isPlaying == false;

            // エディットモード
            SetEditModeBtn(appStatus.EditMode);

            // ToolType
            SetToolTypeBtn(appStatus.ToolType);

            // PlayMode
            SetPlayModeBtn(appStatus.PlayMode);
        }

        // ツール変更イベント
        private void AppController_ChangeToolTypeEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateButtonStates();
        }

        // エディットモード変更イベント
        private void AppController_ChangeEditModeEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateButtonStates();
        }

        private void PlayController_ChangePlaybackStatusEvent(object sender, Library.ToolEventArgs e)
        {
            // Button states are refreshed synchronously, while focus is moved back to the play
            // button only after the current dispatcher work has finished.
            UpdateButtonStates();

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.playBtn.Focus();
            }));
        }
        private void SetPlayStopBtnWithPlayStatus()
        {
            // 再生
            if(AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing)
            {
                // The two contents are icon glyphs from the button's font; one is shown during
                // playback and the other in every other status.
                playBtn.Content = "\uE769";
            }
            // 停止
            else
            {
                playBtn.Content = "\uE768";
            }
        }

        private void SetToolTypeBtn(ToolType type)
        {
            // Every tool button is reset first so exactly one ends up Pressed. A type outside the
            // four cases leaves all of them Normal but is still passed to SetToolType.
            pencilBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            arrowBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            lineBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            eraserBtn.BtnMode = PanelBtn.ButtonMode.Normal;

            switch (type)
            {
                case ToolType.Pencil:
                    pencilBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
                    break;
                case ToolType.Arrow:
                    arrowBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
                    break;
                case ToolType.Line:
                    lineBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
                    break;
                case ToolType.Eraser:
                    eraserBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
                    break;
            }

            AppController.Instance.SetToolType(type);
        }

        private void SetEditModeBtn (EditMode mode)
        {
            // Setting IsChecked can raise the toggle's Checked or Unchecked handler, which calls
            // back here with the same mode. A mode outside the two cases leaves the toggle
            // unchanged.
            switch (mode)
            {
                case EditMode.EditNote:
                    this.editModeBtn.IsChecked = true;
                    break;
                case EditMode.EditParam:
                    this.editModeBtn.IsChecked = false;
                    break;
            }

            AppController.Instance.SetEditMode(mode);

            // トグルボタンをクリックしても、一部キーボード操作が有効になるように、本体ウインドウにフォーカスを飛ばしておく
            System.Windows.Application.Current.MainWindow?.Focus();
        }

        private void SetPlayModeBtn(PlayMode mode)
        {
            // The checked toggle means Singing and the unchecked toggle means Piano; the text
            // block shows the matching label.
            switch (mode)
            {
                case PlayMode.Singing:
                    this.playModeBtn.IsChecked = true;
                    this.playModeTextBlock.Text = "人声";
                    break;
                case PlayMode.Piano:
                    this.playModeBtn.IsChecked = false;
                    this.playModeTextBlock.Text = "钢琴";
                    break;
            }
            AppController.Instance.SetPlayMode(mode);
        }

        // 表示更新
        private void SetQuantizeBox(int quantizeValue)
        {
            // Maps the quantize value to a list index of roughly log2(value / 4). For example, 32
            // gives viewIndex 8, which halves three times to 1, so the index is 3. Values from 0
            // to 7 give index 0. A value that is not a power of two rounds down, so 12 gives index
            // 1. The index must fall within QuantizeTextList.
            int viewIndex = quantizeValue / 4;
            int index = 0;
            if (viewIndex >= 1)
            {
                while(viewIndex > 1)
                {
                    viewIndex /= 2;
                    index++;
                }
            }
            this.quantizeBox.Content = QuantizeSettingController.Instance.QuantizeTextList[index];
            // Drops the menu attached by quantizeBox_Click, so a fresh one is built on the next
            // click.
            this.quantizeBox.ContextMenu = null;
        }

        // HistoryMgrのイベント
        private void HistoryMgr_ChangeRedoUndoEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateButtonStates();
        }

        private void undoBtn_Click(object sender, RoutedEventArgs e)
        {
            // No button state changes here; the history event updates undo and redo afterwards.
            AppController.Instance.Undo();
        }

        private void redoBtn_Click(object sender, RoutedEventArgs e)
        {
            AppController.Instance.Redo();
        }

        private void editNoteBtn_Click(object sender, RoutedEventArgs e)
        {
            SetEditModeBtn(EditMode.EditNote);
        }

        /// <summary>
        /// Switches to parameter editing only when ValidateOverlapedNotes(true) returns false and
        /// the current mode is EditNote. Any other result leaves the mode unchanged.
        /// </summary>
        private void editParamBtn_Click(object sender, RoutedEventArgs e)
        {
            // 重叠音符检查
            if (ValidationController.Instance.ValidateOverlapedNotes(true) == false)
            {
                if (AppController.Instance.AppStatus.EditMode == EditMode.EditNote)
                {
                    SetEditModeBtn(EditMode.EditParam);
                }
            }
        }

        /// <summary>
        /// A single handler is shared by the four tool buttons, and the button is identified by
        /// reference comparison of the sender.
        /// </summary>
        private void toolType_Click(object sender, RoutedEventArgs e)
        {
            if(sender == pencilBtn)
            {
                SetToolTypeBtn(ToolType.Pencil);
            }
            else if(sender == arrowBtn)
            {
                SetToolTypeBtn(ToolType.Arrow);
            }
            else if (sender == lineBtn)
            {
                SetToolTypeBtn(ToolType.Line);
            }
            else if (sender == eraserBtn)
            {
                SetToolTypeBtn(ToolType.Eraser);
            }
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            var playStatus = AppController.Instance.AppStatus.PlaybackStatus;
            // Only the Stoped state starts playback, and any running guidance is stopped first.
            if (playStatus == PlaybackStatus.Stoped)
            {
                // Guidance 중지
                if (GuidanceController.Instance.IsGuiding())
                {
                    GuidanceController.Instance.StopGuiding();
                }
                // The play button's icon changes later, through ChangePlaybackStatusEvent, not in
                // this handler.
                Helper.PlayHelper.DoPlay();
            } 
            else
            {
                var lineParamInput = AppController.Instance.AppStatus.LineParamInputMode;
                // While playing with the pen input of the vibrato editor (hand-drawn lines), this
                // button fully stops playback. Every other non-stopped state goes to Pause.
                if (playStatus == PlaybackStatus.Playing && lineParamInput == LineParamInputMode.VibratoEditPreview)
                {
                    PlayControllerMgr.StopPlay();
                }
                else
                {
                    PlayControllerMgr.Pause();
                }
            }
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stops playback in any status.
            PlayControllerMgr.StopPlay();
        }

        private void startFlagBtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the flag value is toggled here. The button's pressed look is set by
            // UpdatePlayRangeBtns, which runs on ChangePlayRangeFlagEvent.
            PlayRangeController.Instance.IsShowStartFlag = !PlayRangeController.Instance.IsShowStartFlag;
        }

        private void endFlagBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayRangeController.Instance.IsShowEndFlag = !PlayRangeController.Instance.IsShowEndFlag;
        }

        private void repeatBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayRangeController.Instance.IsRepeatPlayRange = !PlayRangeController.Instance.IsRepeatPlayRange;
        }

        // PlayRange系のボタンを状態を更新する
        private void UpdatePlayRangeBtns()
        {
            // Each of the three range buttons is Pressed exactly when its PlayRangeController flag
            // is true.
            if (PlayRangeController.Instance.IsRepeatPlayRange)
            {
                this.repeatBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
            }
            else
            {
                this.repeatBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            }

            if (PlayRangeController.Instance.IsShowStartFlag)
            {
                this.startFlagBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
            }
            else
            {
                this.startFlagBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            }


            if (PlayRangeController.Instance.IsShowEndFlag)
            {
                this.endFlagBtn.BtnMode = PanelBtn.ButtonMode.Pressed;
            }
            else
            {
                this.endFlagBtn.BtnMode = PanelBtn.ButtonMode.Normal;
            }
        }

        private void quantizeBox_Click(object sender, RoutedEventArgs e)
        {
            // A new menu is built on each click, anchored below the quantize box and opened in
            // code rather than by a right-click.
            var contextMenu = QuantizeSettingController.Instance.BuildContextMenu();
            contextMenu.PlacementTarget = this.quantizeBox;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.quantizeBox.ContextMenu = contextMenu;
            contextMenu.IsOpen = true;
        }

        private void playModeBtn_Checked(object sender, RoutedEventArgs e)
        {
            // playmode soundが選ばれた
            if(AppController.Instance.IsPlaying() == false)
            {
                SetPlayModeBtn(PlayMode.Singing);
            }
        }

        private void playModeBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // playmode pianoが選ばれた
            if (AppController.Instance.IsPlaying() == false)
            {
                SetPlayModeBtn(PlayMode.Piano);
            }
        }

        private void editModeBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the play-mode toggle, the edit-mode toggle applies its change even during
            // playback.
            SetEditModeBtn(EditMode.EditNote);
        }

        private void editModeBtn_Unchecked(object sender, RoutedEventArgs e)
        {
            // This path skips the overlap check that editParamBtn_Click performs before switching
            // to parameter editing.
            SetEditModeBtn(EditMode.EditParam);
        }
    }
}
