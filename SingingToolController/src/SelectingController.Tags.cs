/*
 * Handles selecting and deleting tracks, tempos, time signatures and play-range flags by filling
 * in the partial methods that the note-selection part calls. Each select clears all notes and
 * every other kind, marks the kept and the new items, then raises the change event once.
 * Play-range flags are not ISelectable items. The selected flag is held in _selectedFlag, which
 * every clear resets.
 */
using System.Collections.Generic;
using System.Linq;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Controller
{
    /// <summary>
    /// Selection of tracks, tempos, time signatures and play-range flags. clearOthers replaces the
    /// selection of the same kind; without it (Ctrl) the items are added to it. Selecting one kind
    /// clears the others.
    /// </summary>
    public partial class SelectingController
    {
        /// <summary>
        /// PlayRangeStart, PlayRangeEnd or SelectedElemType_None.
        /// </summary>
        private SelectElemType _selectedFlag = SelectElemType.SelectedElemType_None;

        public void SelectTrack(ITrack track, bool clearOthers)
        {
            Select(CurrentAppModel.TrackList.Cast<ISelectable>(), new List<object> { track }, clearOthers);
        }

        public void SelectTempo(ISongTempo tempo, bool clearOthers)
        {
            SelectTempoList(new List<ISongTempo> { tempo }, clearOthers);
        }

        public void SelectTempoList(IList<ISongTempo> tempos, bool clearOthers)
        {
            Select(CurrentAppModel.TempoList, tempos, clearOthers);
        }

        public void SelectBeat(ISongBeat beat, bool clearOthers)
        {
            SelectBeatList(new List<ISongBeat> { beat }, clearOthers);
        }

        public void SelectBeatList(IList<ISongBeat> beats, bool clearOthers)
        {
            Select(CurrentAppModel.BeatList, beats, clearOthers);
        }

        public void SelectPlayRangeFlag(bool isStart)
        {
            // A flag replaces the whole selection, so at most one of the two flags is ever
            // selected.
            UnselectAllNotes();
            UnselectOtherElems();
            _selectedFlag = isStart ? SelectElemType.PlayRangeStart : SelectElemType.PlayRangeEnd;
            RaiseSelectChanged();
        }

        private void Select(IEnumerable<ISelectable> sameKind, IEnumerable<object> items, bool clearOthers)
        {
            // The items to keep are gathered before the clear below unselects them. For example,
            // with two tempos selected and a third Ctrl-clicked, all three end up selected.
            var selected = clearOthers ? new List<ISelectable>() : sameKind.Where(item => item.Selected).ToList();
            UnselectAllNotes();
            UnselectOtherElems();
            foreach (ISelectable item in selected.Concat(items.Cast<ISelectable>()))
            {
                item.Selected = true;
            }
            RaiseSelectChanged();
        }

        /// <summary>
        /// Flags are not part of this list, so UnselectOtherElems resets _selectedFlag separately.
        /// </summary>
        private IEnumerable<ISelectable> OtherElems()
        {
            return CurrentAppModel.TrackList.Cast<ISelectable>().Concat(CurrentAppModel.TempoList).Concat(CurrentAppModel.BeatList);
        }

        partial void UnselectOtherElems()
        {
            foreach (ISelectable item in OtherElems())
            {
                item.Selected = false;
            }
            _selectedFlag = SelectElemType.SelectedElemType_None;
        }

        /// <summary>
        /// Only one kind is selected at a time, so this is one undoable step; the first tempo and
        /// the bar-0 time signature stay. A selected flag is hidden.
        /// </summary>
        partial void DeleteOtherSelectedElems()
        {
            // The flag is only hidden; its position stays in PlayRangeController.
            if (_selectedFlag == SelectElemType.PlayRangeStart)
            {
                PlayRangeController.Instance.IsShowStartFlag = false;
            }
            else if (_selectedFlag == SelectElemType.PlayRangeEnd)
            {
                PlayRangeController.Instance.IsShowEndFlag = false;
            }
            _selectedFlag = SelectElemType.SelectedElemType_None;
            // All three delete calls run whatever kind is selected, since the kinds that are not
            // selected have nothing marked.
            TrackWinController.Instance.DeleteTracks(CurrentAppModel.TrackList.Where(t => t.Selected).ToList());
            TempoController.Instance.DeleteSelectedTempos();
            BeatController.Instance.DeleteSelectedBeats();
        }

        partial void GetOtherSelectedElemType(ref SelectElemType type)
        {
            // This runs after the note check and overwrites its result. When several kinds are
            // marked, tracks win over tempos, tempos over time signatures, and those over a flag.
            if (CurrentAppModel.TrackList.Any(t => t.Selected))
            {
                type = SelectElemType.SelectedElemType_Track;
            }
            else if (CurrentAppModel.TempoList.Any(t => t.Selected))
            {
                type = SelectElemType.SelectedElemType_Tempo;
            }
            else if (CurrentAppModel.BeatList.Any(b => b.Selected))
            {
                type = SelectElemType.SelectedElemType_Beat;
            }
            else if (_selectedFlag != SelectElemType.SelectedElemType_None)
            {
                type = _selectedFlag;
            }
        }
    }
}
