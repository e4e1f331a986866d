namespace VeltaFen.Core.Music.Numbered
{
    /// <summary>
    /// 简谱的八度枚举标识
    /// </summary>
    public enum NumberedOctave
    {
        /// <summary>
        /// Values start at 2 so that M equals 4.
        /// </summary>
        LL = 2,//低倍音
        L = 3,//低音
        M = 4,//中音
        H = 5,//高音
        HH = 6//高倍音
    }
}
