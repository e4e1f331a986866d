/*
 * Lists the event kinds in the AITrigger namespace. They cover note problems found while editing
 * (overlap, pitch too high or low, length, no breath within 20 seconds), conversational kinds, and
 * LoadWith variants of those problems plus a no-error case.
 */
namespace SingingTool.Model.AITrigger
{
    public enum AITriggerEventType
    {
        HasOverlapedNote,
        PitchTooHigh,
        PitchTooLow,
        NoteTooLong,
        NoteTooShort,
        NoBreathIn20s,
        SelfIntroduction,
        EmptyNotes,
        Chat,
        Tips,
        /// <summary>
        /// Each LoadWith member pairs with one of the editing-time problem members above it;
        /// LoadWithoutError has no such counterpart.
        /// </summary>
        LoadWithOverlapedNote,
        LoadWithHighPitch,
        LoadWithLowPitch,
        LoadWithLongNote,
        LoadWithShortNote,
        LoadWithoutBreathIn20s,
        LoadWithoutError,
        AutoBreathSetted,
    }
}
