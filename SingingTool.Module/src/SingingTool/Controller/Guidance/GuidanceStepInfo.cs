/*
 * Describes one step of an on-screen guide: what to highlight, how the mask is drawn, where the
 * info panel sits, which action counts as correct, and what range to play. SampleGuidanceBuilder
 * turns each skill of a sample into such a step. It converts the skill's bar:beat:index highlight
 * strings into song positions for the piano-roll highlight, but keeps the play range as parsed
 * bar, beat and index values.
 */
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Sample;
using SingingTool.Module.Guidance.Sample;
using System.Collections.Generic;
using System.Windows;

namespace SingingTool.Controller.Guidance
{
    internal class GuidanceStepInfo
    {
        /// <summary>
        /// These are only defaults for steps filled in field by field; the sample builder overrides
        /// both, setting HighlightCenter and the skill's own zoom level.
        /// </summary>
        public GuidanceStepInfo()
        {
            this.MaskMode = GuideMaskMode.DarkMaskAround;
            this.HorizontalZoomLevel = -1;
        }

        public GuideMaskMode MaskMode { get; set; }

        public HighlightElementInfo HighlightElementInfo { get; set; }

        public double InfoPanelWidth { get; set; }
        public double InfoPanelHeight { get; set; }

        public bool IsHighlightRectAnchorPointAtTopLeftOrBottomLeft { get; set; }
        public double InfoPanelXoffsetFromHighlightRectAnchorPoint { get; set; }
        public double InfoPanelYoffsetFromHighlightRectAnchorPoint { get; set; }

        public bool IsBlockMouseEventInHighlightRect { get; set; }

        public ToolAction CorrectAction { get; set; }

        public FrameworkElement GuidanceInfoPanelView { get; set; }

        public BarBeatPosData StartPlayPosition { get; set; }
        public BarBeatPosData EndPlayPosition { get; set; }

        public int HorizontalZoomLevel { get; set; }
    }

    // 知识显示区定位到的位置信息，用Pos表示。
    internal class HighlightElementInfo
    {
        public HighLightElementType Type { get; set; }

        public KeepNoteVisibleInfo VisibleNoteInfo { get; set; }

        public PianoRollerHighlightRange PianoRollerHighlightRange { get; set; }

        public double ExpandValueInPix { get; set; }
    }

    internal class KeepNoteVisibleInfo
    {
        public int Pos { get; set; }
        public int Width { get; set; }
        public int KeyIndex { get; set; }
    }

    internal class PianoRollerHighlightRange
    {
        /// <summary>
        /// The sample builder fills both from GetPosWithBarBeatPosString, so they hold song
        /// positions rather than bar:beat:index text.
        /// </summary>
        public int FromPos { get; set; }
        public int ToPos { get; set; }
        public string CenterKeySymbol { get; set; }
    }

    // 用于知识配置文件中，播放起止位置的定位。
    // 最小数据展示单元： bar:beat:index
    internal class BarBeatPosData
    {
        /// <summary>
        /// Values are kept exactly as written in the string; only GetPosWithBarBeatPosString shifts
        /// BeatNum down by one, when it converts to a position.
        /// </summary>
        public int BarNum { get; set; }
        public int BeatNum { get; set; }
        public int PosIndex { get; set; }
    }

    internal class SampleGuidanceBuilder
    {
        /// <summary>
        /// Yields one step per skill in the same order, so an empty Skills list gives an empty
        /// list. Each step receives its index and the total, which set its step label and
        /// navigation arrows.
        /// </summary>
        public static IList<GuidanceStepInfo> BuildSampleSkillGuidanceStepInfoList(SampleInfo sample)
        {
            var retList = new List<GuidanceStepInfo>();
            for (int i = 0; i < sample.Skills.Count; i++)
            {
                retList.Add(BuildStepInfo(sample.Skills[i], i, sample.Skills.Count));
            }
            return retList;
        }

        /// <summary>
        /// The step label and arrows come from stepIndex: with three skills, index 0 gives "1/3"
        /// with only moving right allowed, and index 2 gives "3/3" with only moving left allowed.
        /// The panel size and offsets are the same for every sample step, and the Y offset equals
        /// minus the panel height.
        /// </summary>
        private static GuidanceStepInfo BuildStepInfo(SampleSkill skill, int stepIndex, int totalStepsCount)
        {
            return new GuidanceStepInfo()
            {
                MaskMode = GuideMaskMode.HighlightCenter,
                HighlightElementInfo = new HighlightElementInfo()
                {
                    Type = HighLightElementType.PianoRoller,
                    ExpandValueInPix = 0,
                    PianoRollerHighlightRange = new PianoRollerHighlightRange()
                    {
                        FromPos = GetPosWithBarBeatPosString(skill.HighlightStart),
                        ToPos = GetPosWithBarBeatPosString(skill.HighlightEnd),
                        CenterKeySymbol = skill.CenterKeySymbol,
                    },
                },
                InfoPanelWidth = 364,
                InfoPanelHeight = 1000,
                IsHighlightRectAnchorPointAtTopLeftOrBottomLeft = true,
                InfoPanelXoffsetFromHighlightRectAnchorPoint = -180,
                InfoPanelYoffsetFromHighlightRectAnchorPoint = -1000,
                IsBlockMouseEventInHighlightRect = true,

                StartPlayPosition = GetBarBeatPosDataFromString(skill.PlayStart),
                EndPlayPosition = GetBarBeatPosDataFromString(skill.PlayEnd),

                GuidanceInfoPanelView = new SampleGuidingPanel()
                {
                    TitleText = skill.Title,
                    ContentText = skill.Content,
                    StepNumString = string.Format("{0}/{1}", stepIndex + 1, totalStepsCount),
                    CanMoveLeft = stepIndex != 0,
                    CanMoveRight = stepIndex != totalStepsCount - 1,
                },

                HorizontalZoomLevel = skill.ZoomLevel,
            };
        }
        /// <summary>
        /// Splits on ':' and parses the first three parts, e.g. "2:3:0" gives bar 2, beat 3, index
        /// 0. Extra parts are ignored, fewer than three parts throw IndexOutOfRangeException, and
        /// non-numeric parts throw FormatException.
        /// </summary>
        private static BarBeatPosData GetBarBeatPosDataFromString(string barBeatPosString)
        {
            var r = new BarBeatPosData();

            string[] list = barBeatPosString.Split(':');
            r.BarNum = int.Parse(list[0]);
            r.BeatNum = int.Parse(list[1]);
            r.PosIndex = int.Parse(list[2]);
            return r;
        }
        /// <summary>
        /// Passes the bar unchanged and lowers the beat by one, so the beat in the string counts
        /// from one: "2:3:0" becomes GetPosWithBarBeatPos(2, 2, 0).
        /// </summary>
        private static int GetPosWithBarBeatPosString(string barBeatPosString)
        {
            var d = GetBarBeatPosDataFromString(barBeatPosString);
            return AppController.Instance.GetPosWithBarBeatPos(
                        d.BarNum + 1 - 1,
                        d.BeatNum - 1,
                        d.PosIndex);
        }
    }
}
