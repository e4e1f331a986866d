/*
 * Builds the timeline right-click menu and runs its commands: setting the play start or end flag,
 * and inserting a tempo or a time signature. BuildPopupMenu records the clicked position in the
 * shared singleton, and every command handler later reads that stored value, so a menu acts on the
 * position from the most recent BuildPopupMenu call. Each command is disabled during playback. The
 * insert methods open a dialog prefilled from that position and the app defaults, and commit only
 * when the dialog result is true.
 */
using SingingTool.Controller.Guidance;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using SingingTool.Module.TempoAndBeat;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Controller
{
    internal class TagSettingController
    {
        /// <summary>
        /// Set by BuildPopupMenu and read by all four Executed handlers; a later call overwrites it
        /// for any menu built earlier.
        /// </summary>
        private int _mouseDownPos;

        public static readonly TagSettingController Instance = new TagSettingController();

        /// <summary>
        /// The same command objects are reused for every menu, but each new ContextMenu gets its
        /// own bindings, so the commands resolve to that menu's handlers.
        /// </summary>
        private RoutedCommand _setPlayStartFlagCmd = new RoutedCommand();
        private RoutedCommand _setPlayEndFlagCmd = new RoutedCommand();

        private RoutedCommand _insertTempoTagCmd = new RoutedCommand();
        private RoutedCommand _insertBeatTagCmd = new RoutedCommand();

        private TagSettingController()
        {
        }


        public ContextMenu BuildPopupMenu(int mouseDownPos, bool showBeatAndTempo = true)
        {
            // Returns null during playback, so callers must cope with having no menu to show.
            if (AppController.Instance.IsPlaying())
                return null;

            _mouseDownPos = mouseDownPos;
            ContextMenu popUpMenu = new ContextMenu();

            popUpMenu.Items.Add(new MenuItem { Header = "设为循环播放起点", Command = _setPlayStartFlagCmd });
            popUpMenu.Items.Add(new MenuItem { Header = "设为播放终点", Command = _setPlayEndFlagCmd });
            popUpMenu.CommandBindings.Add(new CommandBinding(
                _setPlayStartFlagCmd, SetPlayStartFlagCmd_Executed, SetPlayStartFlagCmd_CanExecute));
            popUpMenu.CommandBindings.Add(new CommandBinding(
                _setPlayEndFlagCmd, SetPlayEndFlagCmd_Executed, SetPlayEndFlagCmd_CanExecute));

            if (AppController.Instance.AppStatus.EditMode == EditMode.EditParam)
                showBeatAndTempo = false;// 多轨道编辑模式下，不支持插入曲速和拍号

            if (showBeatAndTempo)
            {
                popUpMenu.Items.Add(new MenuItem { Header = "插入曲速", Command = _insertTempoTagCmd });
                popUpMenu.Items.Add(new MenuItem { Header = "插入拍号", Command = _insertBeatTagCmd });
                popUpMenu.CommandBindings.Add(new CommandBinding(
                _insertTempoTagCmd, InsertTempoTagCmd_Executed, InsertTempoTagCmd_CanExecute));
                popUpMenu.CommandBindings.Add(new CommandBinding(
                    _insertBeatTagCmd, InsertBeatTagCmd_Executed, InsertBeatTagCmd_CanExecute));
            }

            return popUpMenu;
        }

        private void SetPlayStartFlagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void SetPlayStartFlagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayRangeController.Instance.SetPlayStartPos(_mouseDownPos);
        }

        private void SetPlayEndFlagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void SetPlayEndFlagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayRangeController.Instance.SetPlayEndPos(_mouseDownPos);
        }

        private void InsertTempoTagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void InsertTempoTagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int quantizeLength = AppController.Instance.QuantizeLengthInPos;
            // Integer division snaps the click down to the quantize grid: with a quantize length
            // of 120, position 250 becomes 240. A quantize length of zero would throw
            // DivideByZeroException.
            int pos = _mouseDownPos / quantizeLength * quantizeLength;

            InsertTempoAtPos(pos);
        }

        private void InsertBeatTagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void InsertBeatTagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InsertBeatAtPos(_mouseDownPos);
        }

        /// <summary>
        /// Public, so it repeats the playback check itself rather than relying on the menu's
        /// CanExecute handlers.
        /// </summary>
        public void InsertTempoAtPos(int pos)
        {
            if (AppController.Instance.IsPlaying())
                return;

            int bar, beat, posIndex;
            AppController.Instance.ParsePosToBarBeatPos(pos, out bar, out beat, out posIndex);

            TempoSettingDlg dlg = new TempoSettingDlg();
            dlg.Title = "新建曲速";
            TempoDataForDlg data = dlg.TempoData();
            data.BarNum.Num = bar.ToString();
            // ParsePosToBarBeatPos gives a zero-based beat, shown to the user counting from one;
            // the bar and the index are shown as returned.
            data.BeatNum.Num = (beat + 1).ToString();
            data.PosIndex.Num = posIndex.ToString();
            data.TempoValue.Num = AppController.Instance.AppConfig.DefaultTempoValue.ToString();
            data.IsEnableEditPosition = true;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                // Reverses the display shift: the bar goes back unchanged and the beat drops by
                // one, so a dialog showing bar 3, beat 2, index 0 maps to GetPosWithBarBeatPos(3,
                // 1, 0).
                int tempoPos = AppController.Instance.GetPosWithBarBeatPos(
                    data.BarNum.ActualNum - 1 + 1, data.BeatNum.ActualNum - 1, data.PosIndex.ActualNum);
                // Stored as hundredths, e.g. a tempo of 120 becomes 12000; the int cast drops
                // anything past two decimals.
                int tempoValue = (int)(data.TempoValue.ActualNum * 100);
                
                TempoController.Instance.InsertTempo(new SongTempo(tempoPos, tempoValue));
            }
        }

        public void InsertBeatAtPos(int pos)
        {
            if (AppController.Instance.IsPlaying())
                return;

            int bar, beat, posIndex;
            // Only the bar is used below; the beat and index are discarded, so a new time
            // signature is placed by bar alone even when the click was mid-bar.
            AppController.Instance.ParsePosToBarBeatPos(pos, out bar, out beat, out posIndex);

            Module.TempoAndBeat.BeatSettingDialog dlg = new Module.TempoAndBeat.BeatSettingDialog();
            dlg.Title = "插入拍号";
            var viewModel = dlg.BeatData();
            viewModel.StartBarIndex.Num = bar.ToString();
            var appConfig = AppController.Instance.AppConfig;
            viewModel.BeatX.Num = appConfig.DefaultBeatXValue.ToString();
            viewModel.BeatY = appConfig.DefaultBeatYValue;

            viewModel.IsEnableEditPosition = true;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                // StartBarIndex - 1 + 1 leaves the bar exactly as the user entered it.
                BeatController.Instance.InsertBeat(new SongBeat(viewModel.BeatX.ActualNum, viewModel.BeatY,viewModel.StartBarIndex.ActualNum - 1 + 1));
            }
        }
    }
}
