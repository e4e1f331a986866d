/*
 * Project-level commands go through one shared instance. Opening or building a project ends in
 * BaseController.SetAppModel. Saving ends in a history save point and a recent-list update, and
 * undo and redo pass straight to HistoryMgr. Editor setters write the shared CurrentAppStatus and
 * raise their own static event. Settings stored in the project (key names, quantize, triplets) go
 * through ChangeAction.Push as do and undo closures instead, so they join the history. The bar and
 * beat conversions walk the time signature list as segments, each running from its bar to the next
 * one's, at 1920 positions per whole note.
 */
using System;
using System.Collections.Generic;
using SingingTool.Const;
using SingingTool.Library;
using SingingTool.Controller.TrackAct;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Controller
{
    /// <summary>
    /// Project-wide state: new, open and save, undo and redo, the editor's modes and the play
    /// position, and the conversions between positions and bars and beats.
    /// </summary>
    public class AppController : BaseController
    {
        public static AppController Instance { get; } = new AppController();

        public static event EventHandler<ToolEventArgs> RefreshEvent;
        /// <summary>
        /// Each event carries the new value, except ChangePitchNameEvent, which carries only the
        /// numbered flag. The setters below skip the event when the value is unchanged, but
        /// SetPlayPos and SwapParamType always raise theirs.
        /// </summary>
        public static event EventHandler<ToolEventArgs> ChangeEditModeEvent;
        public static event EventHandler<ToolEventArgs> ChangeEditParamType;
        public static event EventHandler<ToolEventArgs> ChangePreviewParamType;
        public static event EventHandler<ToolEventArgs> ChangeLineParamInputMode;
        public static event EventHandler<ToolEventArgs> ChangeToolTypeEvent;
        public static event EventHandler<ToolEventArgs> ChangePlayPosEvent;
        public static event EventHandler<ToolEventArgs> ChangePitchNameEvent;
        public static event EventHandler<ToolEventArgs> ChangePlayModeEvent;

        private AppController() : base()
        {
        }

        /// <summary>
        /// The .svip path the program was started with, opened once the main window shows.
        /// </summary>
        public string ApplicationInputProjectFilePath { get; set; }

        /// <summary>
        /// Read from the current project at each access, so it follows a project swap without being
        /// cached here.
        /// </summary>
        public int QuantizeLengthInPos => AppModel.QuantizeLengthInPos;

        #region - project -

        /// <summary>
        /// One tempo, one time signature and one singing track, from the defaults in the settings.
        /// </summary>
        public IAppModel BuildDefaultAppModel()
        {
            var config = AppConfig;
            AppModel model = new AppModel();
            model.QuantizeValue = config.DefaultQuantizeValue;
            model.IsNumerialKeyName = config.IsNumerialKeyName;
            model.FirstNumerialKeyNameAtIndex = config.FirstNumerialKeyNameAtIndex;
            // Tempos are stored in hundredths of a BPM: a default of 120 becomes 12000 and 92.5
            // becomes 9250, and the cast drops any finer fraction. GetTempoStringForPlayCursor
            // scales back by 0.01.
            model.TempoList.Add(new SongTempo(0, (int)(config.DefaultTempoValue * 100)));
            // The first time signature sits at bar 0, which GetBeatSizeAtBarIndex and the segment
            // walks below take as the start of the list.
            model.BeatList.Add(new SongBeat(config.DefaultBeatXValue, config.DefaultBeatYValue, 0));
            model.TrackList.Add(new SingingTrack() { AISingerId = config.DefaultAISingerId });
            return model;
        }

        /// <summary>
        /// Starts a new project; an empty or null singer id keeps the default singer.
        /// </summary>
        public void NewAppModel(string singerId)
        {
            // BuildDefaultAppModel builds an AppModel, so this cast does not yield null, and
            // TrackList[0] is the singing track it added.
            AppModel model = BuildDefaultAppModel() as AppModel;
            if (!string.IsNullOrEmpty(singerId))
            {
                (model.TrackList[0] as SingingTrack).AISingerId = singerId;
            }
            SetAppModel(model);
        }

        /// <summary>
        /// False with isNeedUpdateVersion when the file comes from a newer version; false when it is
        /// held by another opener or is no project.
        /// </summary>
        public bool OpenAppProjectFile(string path, out bool isNeedUpdateVersion)
        {
            // Set before the try because an out parameter must be assigned on every return path,
            // including the catch.
            isNeedUpdateVersion = false;
            AppModel model;
            try
            {
                // The occupied flag is not read here; the result rests only on the returned model
                // and on whether the reader throws.
                model = ProjectModelFileMgr.ReadModelFile(path, out isNeedUpdateVersion, out bool occupied);
            }
            catch (Exception)
            {
                // Any exception is reported as false. isNeedUpdateVersion then holds whatever the
                // reader had written to it before throwing, or false.
                return false;
            }
            if (model == null)
            {
                return false;
            }
            // Only a successfully read model replaces the current one, so a failed open leaves the
            // open project as it was.
            SetAppModel(model);
            return true;
        }

        public bool SaveAppProjectFile(string path)
        {
            AppModel model = CurrentAppModel;
            try
            {
                ProjectModelFileMgr.WriteModelFile(model, path);
            }
            catch (Exception)
            {
                // A failed write returns before the save point, so the project still counts as
                // modified.
                return false;
            }
            // Marks the current history position as saved; BackupController skips its backups
            // while the history stays on this point.
            HistoryMgr.Instance.SetSavePoint();
            RecentProjectController.Instance.UpdateRecentProject();
            return true;
        }

        public void Undo()
        {
            HistoryMgr.Instance.Undo();
        }

        public void Redo()
        {
            HistoryMgr.Instance.Redo();
        }

        public bool IsUndoListEmpty()
        {
            return HistoryMgr.Instance.IsUndoListEmpty();
        }

        public bool IsRedoListEmpty()
        {
            return HistoryMgr.Instance.IsRedoListEmpty();
        }

        #endregion

        #region - editor state -

        /// <summary>
        /// Any playback status other than Playing counts as not playing.
        /// </summary>
        public bool IsPlaying()
        {
            return AppStatus.PlaybackStatus == PlaybackStatus.Playing;
        }

        /// <summary>
        /// Back to the state of a freshly opened project: editing notes with the pencil, play
        /// cursor at the start.
        /// </summary>
        public void ReturnToDefaultAppState()
        {
            // Each setter raises its event only if its value differs, so this may raise none of
            // the first three events; SetPlayPos raises its event every time.
            SetEditMode(EditMode.EditNote);
            SetToolType(ToolType.Pencil);
            SetLineParamInputMode(LineParamInputMode.Default);
            SetPlayPos(0);
        }

        public void SetToolType(ToolType toolType)
        {
            // An unchanged value returns before the event, so handlers never run for a no-op set;
            // the setters below follow the same pattern.
            if (CurrentAppStatus.ToolType == toolType)
            {
                return;
            }
            CurrentAppStatus.ToolType = toolType;
            ChangeToolTypeEvent?.Invoke(this, new ToolEventArgs(toolType));
        }

        public void SetEditMode(EditMode editMode)
        {
            if (CurrentAppStatus.EditMode == editMode)
            {
                return;
            }
            CurrentAppStatus.EditMode = editMode;
            ChangeEditModeEvent?.Invoke(this, new ToolEventArgs(editMode));
        }

        public void SetLineParamInputMode(LineParamInputMode mode)
        {
            if (CurrentAppStatus.LineParamInputMode == mode)
            {
                return;
            }
            CurrentAppStatus.LineParamInputMode = mode;
            ChangeLineParamInputMode?.Invoke(this, new ToolEventArgs(mode));
        }

        public void SetEditParamType(ParamType paramType)
        {
            if (CurrentAppStatus.EditParamType == paramType)
            {
                return;
            }
            CurrentAppStatus.EditParamType = paramType;
            ChangeEditParamType?.Invoke(this, new ToolEventArgs(paramType));
        }

        public void SetPreviewParamType(ParamType paramType)
        {
            if (CurrentAppStatus.PreviewParamType == paramType)
            {
                return;
            }
            CurrentAppStatus.PreviewParamType = paramType;
            ChangePreviewParamType?.Invoke(this, new ToolEventArgs(paramType));
        }

        public void SwapParamType()
        {
            // Both fields are swapped before either event, so a handler of the first already sees
            // the final pair. There is no equality check, so both events fire even when the two
            // types are equal.
            ParamType edit = CurrentAppStatus.EditParamType;
            CurrentAppStatus.EditParamType = CurrentAppStatus.PreviewParamType;
            CurrentAppStatus.PreviewParamType = edit;
            ChangeEditParamType?.Invoke(this, new ToolEventArgs(CurrentAppStatus.EditParamType));
            ChangePreviewParamType?.Invoke(this, new ToolEventArgs(CurrentAppStatus.PreviewParamType));
        }

        public void SetPlayMode(PlayMode playMode)
        {
            if (CurrentAppStatus.PlayMode == playMode)
            {
                return;
            }
            CurrentAppStatus.PlayMode = playMode;
            ChangePlayModeEvent?.Invoke(this, new ToolEventArgs(playMode));
        }

        /// <summary>
        /// The event carries the new position as a boxed double and is raised before the status
        /// changes, so its handlers still read the old position there.
        /// </summary>
        public void SetPlayPos(int pos)
        {
            // A negative position is clamped to 0 (for example -240 becomes 0) and widened to
            // double for the status field.
            double newPos = Math.Max(0, pos);
            ChangePlayPosEvent?.Invoke(this, new ToolEventArgs(newPos));
            CurrentAppStatus.PlayCursorPos = newPos;
        }

        /// <summary>
        /// The pitch names of the project: numbered (1 = the key at firstIndex) or letter names.
        /// </summary>
        public void SetKeyNameSetting(bool isNumerialKeyName, int firstNumerialKeyNameAtIndex)
        {
            AppModel model = CurrentAppModel;
            // The old values are read now and kept in the undo closure. Both closures act on this
            // model object, not on whatever project is current when they run. There is no equality
            // check, so setting the same values still pushes a step.
            bool oldIsNumerial = model.IsNumerialKeyName;
            int oldFirstIndex = model.FirstNumerialKeyNameAtIndex;
            ChangeAction.Push(() => ApplyKeyNameSetting(model, isNumerialKeyName, firstNumerialKeyNameAtIndex),
                () => ApplyKeyNameSetting(model, oldIsNumerial, oldFirstIndex));
        }

        private void ApplyKeyNameSetting(AppModel model, bool isNumerialKeyName, int firstNumerialKeyNameAtIndex)
        {
            model.IsNumerialKeyName = isNumerialKeyName;
            model.FirstNumerialKeyNameAtIndex = firstNumerialKeyNameAtIndex;
            // Serves both do and undo: the pitch-name event goes out first, then the general
            // model-changed event.
            ChangePitchNameEvent?.Invoke(this, new ToolEventArgs(isNumerialKeyName));
            RaiseAppModelChanged();
        }

        public int GetQuantize()
        {
            // The stored quantize setting, not the length in positions that QuantizeLengthInPos
            // gives.
            return CurrentAppModel.QuantizeValue;
        }

        public void SetQuantize(int quantize)
        {
            AppModel model = CurrentAppModel;
            int old = model.QuantizeValue;
            // An unchanged value pushes no history step.
            if (old == quantize)
            {
                return;
            }
            // Both closures raise QuantizeChangeEvent, so listeners hear of both do and undo.
            ChangeAction.Push(() => { model.QuantizeValue = quantize; RaiseQuantizeChanged(); },
                () => { model.QuantizeValue = old; RaiseQuantizeChanged(); });
        }

        public bool IsTriplet()
        {
            return CurrentAppModel.IsTriplet;
        }

        public void ExchangeIsTriplet()
        {
            AppModel model = CurrentAppModel;
            // One toggle serves as both do and undo, since flipping the flag twice returns it to
            // where it was.
            Action exchange = () => { model.IsTriplet = !model.IsTriplet; RaiseQuantizeChanged(); };
            ChangeAction.Push(exchange, exchange);
        }

        public int GetInvalidHeadBarsLenInPos()
        {
            // Model.AppModel names the model type; the bare AppModel here would be this class's
            // property.
            return Model.AppModel.GetInvalidHeadBarsLenInPos();
        }

        #endregion

        #region - bars and beats -

        /// <summary>
        /// A quarter note is 1920 / 4 = 480 positions. A bar is 1920 * X / Y (4/4 gives 1920, 3/4
        /// and 6/8 give 1440) and a beat is 1920 / Y (480 for Y = 4, 240 for Y = 8).
        /// </summary>
        private const int PosPerWholeNote = 1920;

        /// <summary>
        /// The position where the beat (zero-based) of the bar starts; bar 0 is the head bar.
        /// </summary>
        public int GetPosWithBarBeat(int bar, int beat)
        {
            IReadOnlyList<ISongBeat> beats = AppModel.ReadOnlyBeatList;
            int pos = 0;
            // Whole segments before the target bar add their full length; the segment holding the
            // bar adds the bars up to it, then the beats. With 4/4 at bar 0 and 3/4 at bar 2, bar
            // 3 beat 1 gives 2 * 1920 + 1 * 1440 + 1 * 480 = 5760. The last segment runs to
            // int.MaxValue, so it always ends the walk; an empty list gives 0.
            for (int i = 0; i < beats.Count; i++)
            {
                int firstBar = beats[i].BarIndex;
                int nextBar = i + 1 < beats.Count ? beats[i + 1].BarIndex : int.MaxValue;
                IBeatSize size = beats[i].BeatSize;
                if (bar >= nextBar)
                {
                    // Multiplying before dividing keeps bar lengths such as 5/8 (1920 * 5 / 8 =
                    // 1200) exact in integer arithmetic.
                    pos += (nextBar - firstBar) * PosPerWholeNote * size.X / size.Y;
                    continue;
                }
                pos += (bar - firstBar) * PosPerWholeNote * size.X / size.Y;
                // The beat is not checked against X, so beat 5 in 4/4 lands in the following bar.
                pos += beat * PosPerWholeNote / size.Y;
                break;
            }
            return pos;
        }

        public int GetPosWithBarBeatPos(int bar, int beat, int posIndex)
        {
            // posIndex is added unchecked, so it may run past the end of the beat.
            return GetPosWithBarBeat(bar, beat) + posIndex;
        }

        /// <summary>
        /// The bar, the zero-based beat in it and the position inside that beat.
        /// </summary>
        public void ParsePosToBarBeatPos(int pos, out int bar, out int beat, out int posIndex)
        {
            IReadOnlyList<ISongBeat> beats = AppModel.ReadOnlyBeatList;
            bar = 0;
            beat = 0;
            posIndex = pos;
            // segmentStart is where the current segment begins; the offset into it gives the bar,
            // the beat and the remainder. With 4/4 at bar 0 and 3/4 at bar 2, pos 5800 skips the
            // first 3840, leaving 1960. That gives bar 2 + 1960 / 1440 = 3, 520 into the bar, beat
            // 520 / 480 = 1 and posIndex 40, the inverse of GetPosWithBarBeat. An empty list
            // leaves bar 0, beat 0 and posIndex equal to pos.
            int segmentStart = 0;
            for (int i = 0; i < beats.Count; i++)
            {
                int firstBar = beats[i].BarIndex;
                int nextBar = i + 1 < beats.Count ? beats[i + 1].BarIndex : int.MaxValue;
                IBeatSize size = beats[i].BeatSize;
                int barLen = PosPerWholeNote * size.X / size.Y;
                int beatLen = PosPerWholeNote / size.Y;
                int offset = pos - segmentStart;
                // The open-ended last segment is never skipped, and the guard keeps (int.MaxValue
                // - firstBar) * barLen from being computed.
                if (nextBar != int.MaxValue && offset >= (nextBar - firstBar) * barLen)
                {
                    segmentStart += (nextBar - firstBar) * barLen;
                    continue;
                }
                // A negative pos gives a negative offset, and C# division truncates toward zero,
                // so -100 yields bar 0, beat 0, posIndex -100.
                bar = firstBar + offset / barLen;
                int inBar = offset % barLen;
                beat = inBar / beatLen;
                posIndex = inBar % beatLen;
                break;
            }
        }

        /// <summary>
        /// The time signature in force at the bar.
        /// </summary>
        public IBeatSize GetBeatSizeAtBarIndex(int bar)
        {
            IReadOnlyList<ISongBeat> beats = AppModel.ReadOnlyBeatList;
            // beats[0] needs a non-empty list. The loop keeps the last time signature whose bar is
            // not after the given one, relying on the list being sorted. With 4/4 at bar 0 and 3/4
            // at bar 2, bar 1 gives 4/4 and bar 5 gives 3/4; a negative bar gets the first.
            IBeatSize size = beats[0].BeatSize;
            foreach (ISongBeat songBeat in beats)
            {
                if (songBeat.BarIndex <= bar)
                {
                    size = songBeat.BeatSize;
                }
            }
            return size;
        }

        /// <summary>
        /// The play cursor as ParsePosToBarBeatPos gives it.
        /// </summary>
        public void GetPlayCursorBarBeatPos(ref int bar, ref int beat, ref int posIndex)
        {
            // The double cursor is truncated toward zero (5800.7 becomes 5800). The ref arguments
            // are passed on as out, which overwrites whatever the caller put in them.
            ParsePosToBarBeatPos((int)AppStatus.PlayCursorPos, out bar, out beat, out posIndex);
        }

        /// <summary>
        /// The BPM in force at the play cursor, e.g. "120" or "92.5".
        /// </summary>
        public string GetTempoStringForPlayCursor()
        {
            // Picks the last tempo whose position is not past the cursor, relying on sort order;
            // the list must not be empty.
            ISongTempo tempo = AppModel.ReadOnlyTempoList[0];
            foreach (ISongTempo songTempo in AppModel.ReadOnlyTempoList)
            {
                if (songTempo.Pos <= AppStatus.PlayCursorPos)
                {
                    tempo = songTempo;
                }
            }
            // Hundredths back to BPM: 12000 gives 120 and 9250 gives 92.5. ToString uses the
            // current culture, so the decimal separator may be a comma.
            return (tempo.Tempo * 0.01).ToString("0.##");
        }

        /// <summary>
        /// The time signature in force at the play cursor, e.g. "3/4".
        /// </summary>
        public string GetBeatStringForPlayCursor()
        {
            int bar = 0, beat = 0, posIndex = 0;
            GetPlayCursorBarBeatPos(ref bar, ref beat, ref posIndex);
            return GetBeatSizeAtBarIndex(bar).ToString();
        }

        #endregion

        /// <summary>
        /// The first start is over: the new-user guidance is no longer offered.
        /// </summary>
        public void UnsetNewUser()
        {
            // Model.AppConfig names the settings class; the setter is reached through its Default
            // object rather than through this class's IAppConfig property.
            Model.AppConfig.Default.IsNewUser = false;
        }
    }
}
