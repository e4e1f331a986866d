/*
 * Runs step-by-step guided tours in the editor: a new-user tour on a freshly built demo project,
 * and sample tours that open a bundled project and take their steps from SampleGuidanceBuilder.
 * One static instance holds the active step list and the step index; IsGuiding and
 * GetCurrentStepInfo read these two fields. Each move (NextStep, PrevStep, RepeatCurrentStep,
 * JumpOverIntro, GotoNextStep) goes through ChangeStep, which scrolls or zooms the edit window for
 * the new step and then raises ChangeGuidanceStateEvent. The constructor registers the instance as
 * HistoryMgr's guidance manager, and each state change copies IsGuiding into
 * HistoryMgr.IsInGuidanceMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using SingingTool.Controller.Guidance;
using SingingTool.Controller.NoteAct;
using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Sample;
using SingingTool.Model.SingingGeneralConcept;
using SingingTool.Module.Guidance.GuidingPanels;
using Newtonsoft.Json;
using SingingTool.Controller.Util;

namespace SingingTool.Controller
{
    /// <summary>
    /// The constructor is private, so the static Instance field holds the only object of this
    /// class.
    /// </summary>
    class GuidanceController : BaseController, IGuidanceMgr
    {
        /// <summary>
        /// Set when a tour starts. ChangeStep's last-step handling runs only in NewUserGuidance,
        /// StopGuiding resets the project only in SampleGuidance, and JumpOverIntro acts only in
        /// NewUserGuidance.
        /// </summary>
        private enum GuidanceMode {NewUserGuidance, SampleGuidance}

        /// <summary>
        /// Creating the instance reads SampleDes.json, so a missing or malformed file makes the
        /// first use of this class throw from the type initializer.
        /// </summary>
        public static readonly GuidanceController Instance = new GuidanceController();

        /// <summary>
        /// Read once from the JSON description file. It is the lookup table for StartSampleGuiding
        /// and the source of SampleInfoCollection.
        /// </summary>
        private List<SampleInfo> _sampleList = null;
        /// <summary>
        /// The active tour. It is null until a tour starts, and StopGuiding does not clear it; only
        /// _stepIndex marks guiding as ended.
        /// </summary>
        private IList<GuidanceStepInfo> _guidanceList = null;
        /// <summary>
        /// Cache behind NewUserGuidanceList. It is set to null at each new-user start so the steps
        /// are rebuilt against the new model.
        /// </summary>
        private IList<GuidanceStepInfo> _newUserGuidanceList = null;
        /// <summary>
        /// -1 means not guiding. Any index outside 0 to Count-1, including one past the last step
        /// after NextStep, also counts as not guiding.
        /// </summary>
        private int _stepIndex = -1;

        
        public static event EventHandler<ToolEventArgs> ChangeGuidanceStateEvent;
        /// <summary>
        /// Fires the static event with the "guidance_changed" tag, then updates HistoryMgr's flag
        /// from IsGuiding, so the flag matches the index at the time of the call.
        /// </summary>
        protected void RaiseGuidanceStateChanged()
        {
            ToolEventArgs eventArgs = new ToolEventArgs("guidance_changed");
            ChangeGuidanceStateEvent?.Invoke(this, eventArgs);
            HistoryMgr.Instance.IsInGuidanceMode = IsGuiding();
        }

        private GuidanceController() :base()
        {
            LoadSamples();
            // Registers this instance as HistoryMgr's guidance manager as soon as the singleton is
            // built.
            HistoryMgr.GuidanceMgr = this;
        }

        private GuidanceMode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the path from the executing assembly's folder, not from the working directory.
        /// The null check makes later calls do nothing.
        /// </summary>
        private void LoadSamples()
        {
            if(_sampleList == null)
            {
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Controller\\Guidance\\SampleDes.json");
                string jsonStr = File.ReadAllText(path);
                _sampleList = JsonConvert.DeserializeObject<List<SampleInfo>>(jsonStr);
            }
        }

        /// <summary>
        /// Builds a new collection on each read and sets SampleImg from ProjectFileName on the
        /// sample objects. For example, a ProjectFileName of "x" gives "/Resource/Samples/x.png".
        /// </summary>
        public ObservableCollection<SampleInfo> SampleInfoCollection
        {
            get 
            {
                var collection = new ObservableCollection<SampleInfo>(_sampleList);
                foreach (var sample in collection)
                {
                    sample.SampleImg = string.Format("/Resource/Samples/{0}.png", sample.ProjectFileName);
                }
                return collection;
            }
        }

        public bool IsGuiding()
        {
            bool guiding = false;
            // The index must be non-negative and below Count; both limits are checked because
            // ChangeStep moves the index without checking bounds.
            if (_guidanceList != null && _stepIndex < _guidanceList.Count && _stepIndex >=0)
            {
                guiding = true;
            }
            return guiding;
        }

        /// <summary>
        /// Returns null when no tour is set or the index is out of range, for example after
        /// PrevStep from step 0.
        /// </summary>
        public GuidanceStepInfo GetCurrentStepInfo()
        {
            GuidanceStepInfo currentStepInfo = null;
            if (_guidanceList != null && _guidanceList.Count > _stepIndex && _stepIndex >= 0)
            {
                currentStepInfo = _guidanceList[_stepIndex];
            }
            return currentStepInfo;
        }

        /// <summary>
        /// Order matters: the demo model must be installed before NewUserGuidanceList is built,
        /// because the note actions bind to track 0 of the current model; the list is built again
        /// for each guidance, as each has its own model.
        /// </summary>
        public void StartNewUserGuiding()
        {
            // Mode is set before ChangeStep(0) runs, because ChangeStep reads it when deciding on
            // the last step.
            this.Mode = GuidanceMode.NewUserGuidance;
            InitModelForGuidence();

            // Clearing the cache is what makes NewUserGuidanceList build its note actions against
            // track 0 of the model installed just above.
            _newUserGuidanceList = null;
            _guidanceList = NewUserGuidanceList;
            _stepIndex = 0;
            RaiseAppModelChanged();
            // Zoom level 4 is set before the first step is applied, so a step's own
            // HorizontalZoomLevel (when it is 0 or more) can still override it.
            EditWinController.Instance.SetHorizontalZoomLevel(4);
            // A delta of 0 applies step 0 without moving the index.
            ChangeStep(0);
        }
        
        /// <summary>
        /// Returns false when the name is not in the sample list, the .svip file is missing or
        /// fails to open, or the builder returns no steps. In that last case the project stays open
        /// and Mode is already SampleGuidance, but the previous list and index are kept.
        /// </summary>
        public bool StartSampleGuiding(string sampleFileName)
        {
            LogController.Instance.LogOpenSample(sampleFileName);
            bool success = false;
            // string.Equals here is ordinal and case-sensitive, so the name must match
            // ProjectFileName exactly.
            var info = _sampleList.FirstOrDefault((s) => { return s.ProjectFileName.Equals(sampleFileName); });
            if(info != null)
            {
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resource\\Samples\\" + sampleFileName + ".svip");
                // The short-circuit means OpenAppProjectFile runs only when the file exists. Its
                // out value is discarded.
                if (File.Exists(path) && AppController.Instance.OpenAppProjectFile(path, out _))
                {
                    Mode = GuidanceMode.SampleGuidance;
                    var guidanceList = SampleGuidanceBuilder.BuildSampleSkillGuidanceStepInfoList(info);
                    if(guidanceList.Count > 0)
                    {
                        _guidanceList = guidanceList;
                        _stepIndex = 0;
                        success = true;
                        EditWinController.Instance.SetHorizontalZoomLevel(4);
                        ChangeStep(0);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Cached until the next StartNewUserGuiding, so each step's CorrectAction stays bound to
        /// the track of that guidance's model. The lyric step's action is built when the step is
        /// reached (ChangeStep), once the user's notes exist.
        /// </summary>
        private IList<GuidanceStepInfo> NewUserGuidanceList
        {
            get
            {
                // Steps 0 to 2 introduce panels with mouse input blocked; steps 3 to 9 each expect
                // one note added; step 10 expects lyrics on the user's notes; step 11 plays.
                // Positions go up by 240 per note, except the last note, which is 480 wide.
                if(_newUserGuidanceList == null)
                {
                    // Order matters: JumpOverIntro lands on index 3, the first note step, and
                    // ChangeStep treats the last index as the play step. Each note step's
                    // VisibleNoteInfo repeats its BuildNoteAddAction arguments, so the highlight
                    // sits where the expected note goes. For example, 3840 + 6 × 240 = 5280 for
                    // the seventh note. The lyric step's highlight Pos of 3840 becomes the fromPos
                    // for its lyric action.
                    _newUserGuidanceList = new List<GuidanceStepInfo>() {  
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.ToolPanel, ExpandValueInPix=-3 },
                            InfoPanelWidth = 364, InfoPanelHeight = 208,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = false, InfoPanelXoffsetFromHighlightRectAnchorPoint=277, InfoPanelYoffsetFromHighlightRectAnchorPoint=8,
                            IsBlockMouseEventInHighlightRect = true, GuidanceInfoPanelView = new IntroPanelForToolPanel()
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.TrackWin, ExpandValueInPix=-3 },
                            InfoPanelWidth = 364, InfoPanelHeight = 208,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = false, InfoPanelXoffsetFromHighlightRectAnchorPoint=400, InfoPanelYoffsetFromHighlightRectAnchorPoint=8,
                            IsBlockMouseEventInHighlightRect = true, GuidanceInfoPanelView = new IntroPanelForTrackWin()
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.EditWin, ExpandValueInPix=-3 },
                            InfoPanelWidth = 364, InfoPanelHeight = 208,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=400, InfoPanelYoffsetFromHighlightRectAnchorPoint=-216,
                            IsBlockMouseEventInHighlightRect = true, GuidanceInfoPanelView = new IntroPanelForEditWin()
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { 
                                Type = HighLightElementType.Note, ExpandValueInPix=5,  
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=3840, Width=240, KeyIndex=77 }  
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 440,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-448,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_man(),
                            CorrectAction = BuildNoteAddAction(3840,240,77)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() {
                                Type = HighLightElementType.Note, ExpandValueInPix=5 ,
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=4080, Width=240, KeyIndex=77 }
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 412,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-420,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_tian(),
                            CorrectAction = BuildNoteAddAction(4080,240,77)
                        },
                        new GuidanceStepInfo() {HighlightElementInfo = new HighlightElementInfo() {
                                Type = HighLightElementType.Note, ExpandValueInPix=5 ,
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=4320, Width=240, KeyIndex=76 }
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 420,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-428,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_dou(),
                            CorrectAction = BuildNoteAddAction(4320,240,76)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.Note, ExpandValueInPix=5, 
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=4560, Width=240, KeyIndex=76 }  
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 384,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-392,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_shi(),
                            CorrectAction = BuildNoteAddAction(4560,240,76)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.Note, ExpandValueInPix=5, 
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=4800, Width=240, KeyIndex=74 } 
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 412,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-420,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_xiao(),
                            CorrectAction = BuildNoteAddAction(4800,240,74)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.Note, ExpandValueInPix=5, 
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=5040, Width=240, KeyIndex=74 } 
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 320,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-328,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_xing0(),
                            CorrectAction = BuildNoteAddAction(5040,240,74)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.Note, ExpandValueInPix=5, 
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=5280, Width=480, KeyIndex=72 } 
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 384,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-392,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_xing1(),
                            CorrectAction = BuildNoteAddAction(5280,480,72)
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.Note, ExpandValueInPix=0,
                                VisibleNoteInfo = new KeepNoteVisibleInfo(){ Pos=3840, Width=240, KeyIndex=77 }
                            },
                            InfoPanelWidth = 364, InfoPanelHeight = 432,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=-440,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_lyric()
                        },
                        new GuidanceStepInfo() {
                            HighlightElementInfo = new HighlightElementInfo() { Type = HighLightElementType.PlayBtn, ExpandValueInPix=5},
                            InfoPanelWidth = 364, InfoPanelHeight = 248,
                            IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = false, InfoPanelXoffsetFromHighlightRectAnchorPoint=-12, InfoPanelYoffsetFromHighlightRectAnchorPoint=8,
                            IsBlockMouseEventInHighlightRect = false, GuidanceInfoPanelView = new GuidancePanel_play(),
                            StartPlayPosition= new BarBeatPosData(){BarNum=1, BeatNum=3, PosIndex=0 }
                        }
                    };
                }

                return _newUserGuidanceList;
            }
        }

        /// <summary>
        /// Wraps one Note(startPos, widthPos, keyIndex) in a NoteAction aimed at whatever track is
        /// track 0 of AppModel at call time. For example, (3840, 240, 77) describes one note of
        /// width 240 on key 77.
        /// </summary>
        private ToolAction BuildNoteAddAction(int startPos, int widthPos, int keyIndex)
        {
            NoteAction action = new NoteAction();
            action.AddNotes(
                new List<Note>() { new Note(startPos, widthPos, keyIndex) },
                AppModel.ReadOnlyTrackList[0] as SingingTrack
            );
            return action;
        }

        /// <summary>
        /// Pairs lyrics with notes in list order from the first note starting at fromPos, the
        /// first note the user entered (after the demo's 7). Extra lyrics are ignored, and notes
        /// beyond the lyric count are left out of the map.
        /// </summary>
        private ToolAction BuildNoteInputLyricAction(string lyrics, int fromPos)
        {
            NoteAction action = new NoteAction();
            // Assumes track 0 is a SingingTrack. If it is not, the cast gives null and
            // track.NoteList throws.
            SingingTrack track = AppModel.ReadOnlyTrackList[0] as SingingTrack;
            List<string> lyricList = LyricValidationUtil.ConvertToNoteLyricList(lyrics);

            var noteList = track.NoteList;
            int lyricCount = lyricList.Count;
            int fromIndex = 0;
            // Skips notes that start before fromPos. This relies on NoteList being in start order,
            // which InsertListItemsInOrder keeps for the demo notes.
            while (fromIndex < noteList.Count && noteList[fromIndex].ActualStartPos < fromPos)
            {
                fromIndex++;
            }
            
            Dictionary<Note, string> noteLyricMap = new Dictionary<Note, string>();                
            // Stops at whichever runs out first, notes or lyrics. For example, with 14 notes,
            // fromIndex 7 and 7 lyrics, j = min(14, 14) = 14, so notes 7 to 13 get lyrics. With
            // only 10 notes, only notes 7 to 9 get lyrics.
            for (int i = fromIndex, j = Math.Min(noteList.Count, fromIndex + lyricCount); i < j; i++)
            {
                // i - fromIndex re-bases the note index to the lyric list, so the first matched
                // note gets lyricList[0].
                var lyric = lyricList[i - fromIndex];
                noteLyricMap.Add(noteList[i], lyric);
            }
            action.EditNoteCharacter(noteLyricMap, track);
            return action;
        }

        private void InitModelForGuidence()
        {
            // Starts from the app's default model and adjusts only the tempo, the time signature,
            // the singer and track 0's notes.
            AppModel model = AppController.Instance.BuildDefaultAppModel() as AppModel;
            model.TempoList[0].Tempo = 9000;
            model.BeatList[0].BeatSize = new BeatSize(4, 4);

            SingingTrack track = model.TrackList[0] as SingingTrack;
            // A first-run user has no default singer yet; the catalogue's first singer sings then.
            track.AISingerId = string.IsNullOrEmpty(AppConfig.DefaultAISingerId)
                ? AISingerController.Instance.AllSingers.Keys.First()
                : AppConfig.DefaultAISingerId;

            // Seven preset notes starting at 1920 in steps of 240. The last note starts at 1920 +
            // 3 × 480 = 3360 and is 480 wide, so it ends at 3840, where the tour's first user note
            // goes.
            IList<Note> noteList = new List<Note>()
            {
                new Note(1920, 240, 72) { Lyric = "一" },
                new Note(1920 + 240, 240, 72) { Lyric = "闪" },
                new Note(1920 + 480, 240, 79) { Lyric = "一" },
                new Note(1920 + 720, 240, 79) { Lyric = "闪" },
                new Note(1920 + 960, 240, 81) { Lyric = "亮" },
                new Note(1920 + 960 + 240, 240, 81) { Lyric = "晶" },
                new Note(1920 + 3 * 480, 480, 79) { Lyric = "晶" },
            };
            track.NoteList.InsertListItemsInOrder(noteList);
           
            // Installing the model here is what lets NewUserGuidanceList and
            // BuildNoteInputLyricAction read the demo track through AppModel.
            SetAppModel(model);
        }

        private void ChangeStep(int deltaStep)
        {
            // The index is not bounds-checked. Moving past either end leaves no current step, so
            // only the state event fires and IsGuiding turns false.
            _stepIndex += deltaStep;
            GuidanceStepInfo stepInfo = GetCurrentStepInfo();
            if (stepInfo != null)
            {
                if(stepInfo.HighlightElementInfo.VisibleNoteInfo != null)
                {
                    // A note highlight takes priority; the piano-roll range below is used only
                    // when the step has no VisibleNoteInfo.
                    EditWinController.Instance.ScrollToKeepNoteVisible(stepInfo.HighlightElementInfo.VisibleNoteInfo.Pos, stepInfo.HighlightElementInfo.VisibleNoteInfo.KeyIndex - 0.5);
                }
                else if(stepInfo.HighlightElementInfo.PianoRollerHighlightRange != null && this.AppStatus.PlaybackStatus != PlaybackStatus.Playing)
                {
                    int keyIndex = KeySymbolToIndexUtil.GetKeyIndex(stepInfo.HighlightElementInfo.PianoRollerHighlightRange.CenterKeySymbol);
                    // Scrolls to the middle of the range. For example, FromPos 0 and ToPos 1920
                    // give 960.0; dividing by 2.0 keeps an odd sum from being truncated.
                    double centerGridPos = (stepInfo.HighlightElementInfo.PianoRollerHighlightRange.FromPos + stepInfo.HighlightElementInfo.PianoRollerHighlightRange.ToPos) / 2.0;
                    EditWinController.Instance.ScrollToKeepCenterPoint(centerGridPos, keyIndex - 0.5);
                }

                // The lyric step expects the lyrics on the notes the user drew, from the one its
                // highlight shows, so its action is built now that those notes exist.
                if (stepInfo.GuidanceInfoPanelView is GuidancePanel_lyric)
                {
                    // Built again on each visit, so returning with PrevStep or RepeatCurrentStep
                    // picks up the notes as they are now.
                    stepInfo.CorrectAction = BuildNoteInputLyricAction("满天都是小星星", stepInfo.HighlightElementInfo.VisibleNoteInfo.Pos);
                }

                // A negative HorizontalZoomLevel leaves the current zoom alone.
                if(stepInfo.HorizontalZoomLevel >= 0)
                {
                    EditWinController.Instance.SetHorizontalZoomLevel(stepInfo.HorizontalZoomLevel);
                }

                // In the new-user list the last index is the play step, so the head tag is set
                // just before the user plays the song.
                if (Mode == GuidanceMode.NewUserGuidance && this._stepIndex == this._guidanceList.Count - 1) ////user does the last task
                {
                    var noteList = (this.AppModel.ReadOnlyTrackList[0] as SingingTrack).NoteList;
                    // Index 7 is the eighth note, the first one the user entered at 3840 after the
                    // seven preset notes. This assumes those notes exist and are in that order.
                    // A breath is taken before this second phrase of the song.
                    noteList[7].HeadTag = NoteHeadTag.SpTag;
                }
            }

            // Raised even when the index has left the list, which is how listeners learn that
            // guiding has ended.
            RaiseGuidanceStateChanged();
        }

        public void NextStep()
        {
            ChangeStep(1);
        }

        /// <summary>
        /// Reapplies the current step's scrolling and zoom and rebuilds a lyric-step action,
        /// without moving the index.
        /// </summary>
        public void RepeatCurrentStep()
        {
            ChangeStep(0);
        }

        /// <summary>
        /// In sample mode the opened sample is replaced by a new empty project. The new-user demo
        /// model is left in place.
        /// </summary>
        public void StopGuiding() 
        {
            _stepIndex = -1;
            if (Mode == GuidanceMode.SampleGuidance)
            {
                AppController.Instance.NewAppModel("");
            }
            RaiseGuidanceStateChanged();
        }

        public void PrevStep()
        {
            ChangeStep(-1);
        }

        public void JumpOverIntro()
        {
            if(Mode == GuidanceMode.NewUserGuidance)
            {
                // The delta is relative, so any current index lands on index 3. For example, from
                // step 1 the delta is 2.
                ChangeStep(3 - _stepIndex);
            }
        }

        /// <summary>
        /// Assumes a step is active; with none, GetCurrentStepInfo returns null and this line
        /// throws NullReferenceException.
        /// </summary>
        public ToolAction GetCurrentStepAction()
        {
            return GetCurrentStepInfo().CorrectAction;
        }

        public void GotoNextStep()
        {
            // Same as NextStep.
            NextStep();
        }
    }   
}
