namespace SingingTool.Model {
    /// <summary>
    /// Application settings. The first three are read-write; the rest are read-only through this
    /// interface.
    /// </summary>
    public interface IAppConfig {
        /// <summary>
        /// 停止播放时回到起始位置
        /// </summary>
        bool IsReturnPlayheadToStartPosOnStop { get; set; }

        /// <summary>
        /// whether the ai comment
        /// </summary>
        bool AIInteractiveSetting { get; set; }

        /// <summary>
        /// 默认的应该显示的Ai歌手
        /// </summary>
        string DefaultAISingerId { get; set; }


        /// <summary>
        /// if true, mean the note key-name of the note keyboard is number like 'C3',
        /// otherwise is like 'ドレミ'.
        /// </summary>
        bool IsNumerialKeyName { get; }
        /// <summary>
        /// if use number keyname, it means where '1' is appear at.
        /// </summary>
        int FirstNumerialKeyNameAtIndex { get; }
        /// <summary>
        /// default quantize value
        /// </summary>
        int DefaultQuantizeValue { get; }
        /// <summary>
        /// default number value of tempo
        /// </summary>
        float DefaultTempoValue { get; }
        /// <summary>
        /// default number value of beatX
        /// </summary>
        int DefaultBeatXValue { get; }
        /// <summary>
        /// default number value of beatY
        /// </summary>
        int DefaultBeatYValue { get; }
        /// <summary>
        /// whether singing or not when add a note.
        /// </summary>
        bool IsSingingWhenAddNote { get; }
        /// <summary>
        /// whether need to backup automatically.
        /// </summary>
        bool IsAutoBackup { get; }
        /// <summary>
        /// backup interval in minute
        /// </summary>
        int AutoBackupIntervalInMinute { get; }
        /// <summary>
        /// check whether is a new user
        /// </summary>
        bool IsNewUser { get; }
    }
}
