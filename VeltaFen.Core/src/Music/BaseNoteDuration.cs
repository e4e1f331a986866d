/*
 * Pairs a NoteValue with an unsigned Duration; the default is Large with zero.
 */
namespace VeltaFen.Core.Music
{
    public struct BaseNoteDuration
    {
        public NoteValue NoteValue;
        /// <summary>
        /// 时值的数据
        /// </summary>
        public uint Duration;
    }
}
