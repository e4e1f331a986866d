/*
 * Lists the kinds of edit applied to a note, from adding through deleting.
 */
namespace SingingTool.Model.Notes
{
    public enum NoteActionType
    {
        Add,
        EditLyric,
        EditPronouncing,
        ChangeLength,
        Move,
        EditHeadTag,
        Delete,
    }
}
