using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Model;

namespace SingingTool.Controller.Util
{
    public static class NoteUtil
    {
        /// <summary>
        /// A bend note only carries the previous syllable on (lyric "-"), so it has no
        /// pronunciation of its own.
        /// </summary>
        public static bool IsBendNote(INote note)
        {
            return note.Lyric == LyricValidationUtil.SlurLyric;
        }
    }
}
