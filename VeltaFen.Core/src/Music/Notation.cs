/*
 * Rest has value 0, so a default Notation is Rest; C through B follow.
 */
namespace VeltaFen.Core.Music
{
    /// <summary>
    /// 简谱标记，对照Octave一起判断音符的具体高低属性
    /// </summary>
    public enum Notation
    {
        Rest,
        C,
        D,
        E,
        F,
        G,
        A,
        B
    }
}
