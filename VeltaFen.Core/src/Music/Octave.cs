namespace VeltaFen.Core.Music
{
    /// <summary>
    /// 八度枚举信息
    /// </summary>
    public enum Octave
    {
        /// <summary>
        /// 次超低音（下低音）
        /// </summary>
        SubContra,
        /// <summary>
        /// 超低音 
        /// </summary>
        Contra,
        /// <summary>
        /// 低音
        /// </summary>
        Great,
        /// <summary>
        /// 小字组
        /// </summary>
        Small,
        /// <summary>
        /// 小字一组
        /// </summary>
        Line1,
        /// <summary>
        /// 小字二组
        /// </summary>
        Line2,
        /// <summary>
        /// 小字三组
        /// </summary>
        Line3,
        /// <summary>
        /// 小字四组
        /// </summary>
        Line4,
        /// <summary>
        /// 小字五组
        /// </summary>
        Line5,
    

    }
}
