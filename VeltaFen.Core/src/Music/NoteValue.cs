namespace VeltaFen.Core.Music
{
    /// <summary>
    /// 音符的时值
    /// </summary>
    public enum NoteValue
    {
        /// <summary>
        /// 大全音符
        /// </summary>
        Large,
        /// <summary>
        /// 长音符
        /// </summary>
        Long,
        /// <summary>
        /// 倍全音符
        /// </summary>
        DoubleWhole,
        /// <summary>
        /// 全音符
        /// </summary>
        Whole,
        /// <summary>
        /// 二分音符
        /// </summary>
        Half,
        /// <summary>
        /// 四分音符
        /// </summary>
        Quarter,
        /// <summary>
        /// 八分音符
        /// </summary>
        Eighth,
        /// <summary>
        /// 十六分音符
        /// </summary>
        Sixteenth,
        /// <summary>
        /// 三十二分音符
        /// </summary>
        Thirty2Nd,
        /// <summary>
        /// 六十四分音符
        /// </summary>
        Sixty4Th,
        /// <summary>
        /// 一百二十八分音符
        /// </summary>
        Hundred28Th
    }
}
