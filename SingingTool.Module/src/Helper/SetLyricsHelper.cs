using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Module.EditWin.NoteBoard;

namespace SingingTool.Helper
{
    /// <summary>
    /// Edits the lyrics of the active track's notes from a start note to the last one in
    /// EditLyricDialog; the accepted text goes one lyric unit per note as one undo step.
    /// </summary>
    public static class SetLyricsHelper
    {
        public static void SetLyricFromFirstSelectedNote()
        {
            IList<INote> selectedNotes = EditWinController.Instance.GetAllSelectedNotes();
            if (selectedNotes.Count > 0)
            {
                SetLyricFromNote(selectedNotes[0]);
            }
        }

        public static void SetLyricFromFirstNote()
        {
            ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();
            if (track != null && track.ReadOnlyNoteList.Count > 0)
            {
                SetLyricFromNote(track.ReadOnlyNoteList[0]);
            }
        }

        private static void SetLyricFromNote(INote startNote)
        {
            IReadOnlyList<INote> notes = EditWinController.Instance.GetActiveSingingTrack().ReadOnlyNoteList;
            int startIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(startNote);
            var dlg = new EditLyricDialog(string.Concat(notes.Skip(startIndex).Select(note => note.Lyric)));
            if (dlg.ShowDialog() == true)
            {
                EditWinController.Instance.SetLyricsFromNote(startNote, dlg.ValidatedLyric);
            }
        }
    }
}
