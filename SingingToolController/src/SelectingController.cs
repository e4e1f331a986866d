using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Library;
using SingingTool.Model;

namespace SingingTool.Controller
{
    public enum SelectElemType
    {
        SelectedElemType_None,
        SelectedElemType_Note,
        SelectedElemType_Track,
        SelectedElemType_Tempo,
        SelectedElemType_Beat,
        PlayRangeStart,
        PlayRangeEnd,
    }

    /// <summary>
    /// What the user has selected; one kind of element at a time. This part selects the notes of
    /// the active singing track; the part for tracks, tempos, beats and play-range flags hooks in
    /// through the partial methods below. ChangeSelectEvent is raised inside every call, before it
    /// returns.
    /// </summary>
    public partial class SelectingController : BaseController
    {
        public static SelectingController Instance { get; } = new SelectingController();

        public static event EventHandler<ToolEventArgs> ChangeSelectEvent;

        private SelectingController() : base()
        {
        }

        /// <summary>
        /// Clears the selection of every kind but notes.
        /// </summary>
        partial void UnselectOtherElems();

        /// <summary>
        /// Deletes the selected elements that are not notes.
        /// </summary>
        partial void DeleteOtherSelectedElems();

        /// <summary>
        /// Sets type to the kind of the selected elements that are not notes, if there are any.
        /// </summary>
        partial void GetOtherSelectedElemType(ref SelectElemType type);

        public void SelectNote(INote note, bool clearOthers)
        {
            SelectNoteList(new List<INote>() { note }, clearOthers);
        }

        public void SelectNoteList(IList<INote> notes, bool clearOthers)
        {
            if (clearOthers)
            {
                UnselectAllNotes();
            }
            UnselectOtherElems();
            foreach (Note note in notes)
            {
                note.Selected = true;
            }
            RaiseSelectChanged();
        }

        public void SelectAllNote()
        {
            ISingingTrack track = GetActiveSingingTrack();
            if (track != null)
            {
                SelectNoteList(track.ReadOnlyNoteList.ToList(), true);
            }
        }

        /// <summary>
        /// Selects the notes from the first selected one to the last (toRight) or the first note of
        /// the active track.
        /// </summary>
        public void SelectFromFirstSelectedNoteToRightOrLeftBound(bool toRight)
        {
            List<INote> notes = GetActiveSingingTrack()?.ReadOnlyNoteList.ToList();
            int first = notes?.FindIndex(n => n.Selected) ?? -1;
            if (first >= 0)
            {
                SelectNoteList(toRight ? notes.Skip(first).ToList() : notes.Take(first + 1).ToList(), true);
            }
        }

        public void UnselectAll()
        {
            UnselectAllNotes();
            UnselectOtherElems();
            RaiseSelectChanged();
        }

        public SelectElemType GetSelectedElemType()
        {
            SelectElemType type = EditWinController.Instance.HasSelectedNote() ? SelectElemType.SelectedElemType_Note : SelectElemType.SelectedElemType_None;
            GetOtherSelectedElemType(ref type);
            return type;
        }

        /// <summary>
        /// Deletes the selected notes, or else the other selected elements.
        /// </summary>
        public void DeleteSelectedElems()
        {
            IList<INote> notes = EditWinController.Instance.GetAllSelectedNotes();
            if (notes.Count > 0)
            {
                EditWinController.Instance.DeleteNotes(notes);
                return;
            }
            DeleteOtherSelectedElems();
        }

        private void UnselectAllNotes()
        {
            foreach (Note note in CurrentAppModel.TrackList.OfType<SingingTrack>().SelectMany(t => t.NoteList))
            {
                note.Selected = false;
            }
        }

        private void RaiseSelectChanged()
        {
            ChangeSelectEvent?.Invoke(this, new ToolEventArgs(GetSelectedElemType()));
        }
    }
}
