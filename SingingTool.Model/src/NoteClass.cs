/*
 * Defines the read-only note contract and the two tag enums a note carries. Start and width are
 * integer positions, and lyric and pronouncing are separate strings. A note is overlapable and
 * selectable, and it exposes phone timing through INotePhoneInfo.
 */
using SingingTool.Library;
using SingingTool.Library.UI;


namespace SingingTool.Model
{
    public interface INote: IReadOnlyOverlapable, IReadOnlySelectable  ,IUniqueHashDataProvider
    {
        int StartPos { get; }
        int WidthPos { get; }
        int KeyIndex { get; }
        string Lyric { get; }
        string Pronouncing { get; }
        NoteLengthValidateTag LengthValidateTag { get; }
        NoteHeadTag HeadTag { get; }
        INotePhoneInfo ReadOnlyNotePhoneInfo { get; }


    }
    /// <summary>
    /// Result of a note length check; None is the value when neither TooLong nor TooShort is set.
    /// </summary>
    public enum NoteLengthValidateTag
    {
        None,
        TooLong,
        TooShort,
    }
    public enum NoteHeadTag
    {
        NoTag,
        SilTag,
        SpTag
    }
}
