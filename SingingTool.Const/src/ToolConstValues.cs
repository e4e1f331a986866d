/*
 * Holds the program's shared settings as fields of one static class, with no methods. Layout
 * values for the piano-roll and track windows come first, then timing and pitch units, then
 * service addresses and file suffixes. The static fields can be reassigned at runtime, while the
 * const values are fixed at compile time.
 */
using System;

namespace SingingTool.Const
{
    public static class ToolConstValues
    {
        #region 表现层常量
        public static string ClientVersion = "2.1.0";
        public static string AppName = "X Studio";
        public static string DefaultNoteLyric = "啊";
        /// <summary>
        /// Index 4 is within the 17 entries of EditWinQuarterNoteWidthVec, and that entry holds 80.
        /// </summary>
        public const int DefaultEditWinHorizontalZoolLevel = 4;
        public const int DefaultEditWinVerticalZoolLevel = 0;
        //整个DAW编辑窗口横向缩放级别
        public static double[] EditWinQuarterNoteWidthVec = new double[] { 16, 32, 48, 64, 80, 96, 112, 128, 144, 160, 176, 208, 240, 304, 368, 480, 608 };
        //音符显示高度
        public static double[] EditWinKeyHeightVec = new double[] { 18, 24, 36, 50, 60, 80, 100 };
        /// <summary>
        /// Index 2 is the last valid entry of TrackWinChannelHeight, which holds 150.
        /// </summary>
        public const int DefaultTrackWinHorizontalZoolLevel = 2;
        public const int DefaultTrackWinVerticalZoolLevel = 0;
        //音符显示高度
        public static double[] TrackWinChannelHeight = new double[] { 110, 130, 150 };
        public static double TrackWinChannelGapHeight = 2;
        //横向缩放参数
        public static double[] PixelPerPosInTrackWin = new double[] { 0.01, 0.03, 0.05, 0.08, 0.1, 0.3, 0.5, 1, 2 };

        //键盘的顺序是从上往下显示（高音-》低音）【注：最上面一个不算在内】
        public static string[] PianoKeyNameArray = new string[] { "C", "C#", "D", "Eb", "E", "F", "F#", "G", "G#", "A", "Bb", "B" };
        //最高120（"C"，"C#"，"D"，"Eb"，"E"，"F"，"F#"，"G"，"G#"，"A"，"Bb"，"B" 十二个音阶）
        public static int PianoKeysInTotal = 120;
        /// <summary>
        /// Static initializers run in textual order, so these two fields must stay above
        /// VisibleTopPianoKeyIndex. If they moved below it, it would be computed from zeros and
        /// come out as -1.
        /// </summary>
        public static int InvisiblePianoBottomKeysCount = 36;
        public static int VisiblePianoKeysCount = 72;
        /// <summary>
        /// 36 + 72 - 1 = 107, so keys 36 through 107 are the visible ones.
        /// </summary>
        public static int VisibleTopPianoKeyIndex = InvisiblePianoBottomKeysCount + VisiblePianoKeysCount - 1;

        public const int PianoGroupStartIndex = -2;
        /// <summary>
        /// 192000 / 480 = 400, so this bound lies 400 quarter notes before position zero.
        /// </summary>
        public static int LineParamLeftBound = -192000;
        /// <summary>
        /// Equals 2^30 - 1, which is half of int.MaxValue.
        /// </summary>
        public static int LineParamRightBound = 1073741823;
        public const short LineKindParamZeroValue = 0;
        public const short LineKindPositiveSize = 1000;
        public const int LineKindInRange = 2000;
        /// <summary>
        /// A one-key step spans 100 pitch units. DirectCurrentPitchValue is the negative of this
        /// size.
        /// </summary>
        public static short PitchSizePerKey = 100;
        public static short DirectCurrentPitchValue = -100;
        public const int DirectCurrentPowerValue = -1100;

        public const int MaxOperationStackLength = 100;

        /// <summary>
        /// 480 Npos per quarter × 0.05 = 24, which matches TrackQuarterWidth.
        /// </summary>
        public static double TrackWidthPerNpos = 0.05;
        public const int TrackChannelBorder = 4;
        public const int TrackChannelMargin = 2;
        public const double TrackQuarterWidth = 24;
        public const double TrackNoteUnitHeight = 1;
        public const int MaxTrackBarsLeft = 20;


        #endregion

        #region 领域常量
        //多少个Npos对应的时长为一个4分音符
        public const int NposPerQuarter = 480;
        public const int InvalidHeadBarCount = 1;
        public const float HeadSilSpNoteDurationInSec = 2;
        public const float MinQuantifiedNoteDurationInSec = 0.09f;
        public const float MinGapTimeInSecond = 0.105f;
        public const float ThresholdForSpSilTimeInSec = 0.3f;
        public const float MinInsertSilTimeInSecond = 0.21f;
        public const float MinInsertSpTimeInSecond = 0.3f;
        /// <summary>
        /// For example, UI key 60 maps to score key 37.
        /// </summary>
        public const int UIKeyOffsetToScoreKey = -23;
        public const int UIKeyOffsetToPianoKeyWavIndex = -35;
        public const float MinPhoneTimeLenInSec = 0.025001f;

        /// <summary>
        /// Both selection lists hold only powers of two.
        /// </summary>
        public static int[] QuantizeSelections = new int[] { 4, 8, 16, 32, 64, 128 };
        public static int[] BeatYValueSelections = new int[] { 1, 2, 4, 8, 16, 32};
        /// <summary>
        /// Holds 12 pitch names in the same order as PianoKeyNameArray, starting at C, with
        /// enharmonic spellings added.
        /// </summary>
        public static string[] PitchNameSelections = new string[] {"C", "C#/Db", "D", "D#/Eb", "E", "F", "F#/Gb", "G", "G#/Ab", "A", "A#/Bb", "B" };
        #endregion
        #region URL
        public static string ProjectVersion = "9.0.0";
        private const string Host = "https://assets.example";
        public static string AiSingerUrlBeta = "http://singer-api-beta.example/singer";
        public const string AiSingerUrlForInt = "http://singer-api-int.example";
        public const string AiSingerUrl = "https://singer-api.example";
        public static string AiSingerStudio = "http://singer-studio.example";
        public const string UpdateLogUrl = "https://updates.example/updatelog";
        /// <summary>
        /// The path is resolved once, when the type is initialized, under the user's local
        /// application data folder. The backslash separators are written into the literal.
        /// </summary>
        public static string CefSharpCachePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StudioVoICE\\CefSharp\\Cache\\Global");
        public static string OfficialUrl = "http://singer.example";
        public static string PrivacyUrl = "https://assets.example/assets/X%20Studio%C2%B7%E6%AD%8C%E6%89%8B%E8%BD%AF%E4%BB%B6_%E9%9A%90%E7%A7%81%E6%94%BF%E7%AD%96_2022.pdf";
        public static string UserAgreementUrl = "https://assets.example/assets/X%20Studio%C2%B7%E6%AD%8C%E6%89%8B%E8%BD%AF%E4%BB%B6_%E7%94%A8%E6%88%B7%E5%8D%8F%E8%AE%AE_2022.pdf";
        public static string ValidPronounceUrl = "https://assets.example/assets/X%20Studio%20%C2%B7%20%E6%AD%8C%E6%89%8B%20%E6%9C%89%E6%95%88%E5%8F%91%E9%9F%B3%E5%88%97%E8%A1%A8.pdf";
        public static string FAQUrl = "https://assets.example/assets/X%20Studio%20%C2%B7%20%E6%AD%8C%E6%89%8B%20%E5%B8%B8%E8%A7%81%E9%97%AE%E9%A2%98%E6%89%8B%E5%86%8C2022.pdf";
        public static string RecentEventUrl = "https://assets.example/assets/X%20Studio%20%C2%B7%20%E6%AD%8C%E6%89%8B%E5%85%A5%E7%B1%8D%E8%AE%A1%E5%88%92(1).pdf";

        /// <summary>
        /// The suffixes are stored without a leading dot.
        /// </summary>
        public const string Mp3Suffix = "mp3";
        public const string MidSuffix = "mid";
        public const string WaveSuffix = "wav";

        #endregion
        #region 暂时的配置参数
        public const int DirectCurrentPitchThreshold = 3500;

        #endregion
    }
}
