namespace VeltaFen.Core.Music
{
    /// <summary>
    /// 音符与休止符
    /// </summary>
    public enum NoteType
    {
       
        /// <summary>
        /// 正常音符
        /// </summary>
        Note,
        /// <summary>
        /// 休止符
        /// </summary>
        Rest
    }
}
