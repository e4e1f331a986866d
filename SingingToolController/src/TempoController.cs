using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller.TrackAct;
using SingingTool.Library;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Controller
{
    /// <summary>
    /// The tempo list: insert, edit, move and delete tempos, each change one undoable step. The
    /// tempo at pos 0 always stays: it can be edited, but neither deleted nor moved.
    /// </summary>
    public class TempoController : BaseController
    {
        public static TempoController Instance { get; } = new TempoController();

        public static event EventHandler<ToolEventArgs> TempoChangedEvent;

        private TempoController() : base()
        {
        }

        /// <summary>
        /// Sorted by pos; the first one is at pos 0.
        /// </summary>
        public IReadOnlyList<ISongTempo> GetTempoList()
        {
            return AppModel.ReadOnlyTempoList;
        }

        /// <summary>
        /// Sorted by pos, so [0] is the leftmost.
        /// </summary>
        public IList<ISongTempo> GetAllSelectedTempos()
        {
            return CurrentAppModel.TempoList.Where(t => t.Selected).ToList<ISongTempo>();
        }

        /// <summary>
        /// A tempo already at the same pos is replaced.
        /// </summary>
        public void InsertTempo(SongTempo tempo)
        {
            Replace(new List<SongTempo>(), new List<SongTempo> { tempo });
        }

        /// <summary>
        /// Each key is replaced by its value, which keeps the key's selection; the tempo at pos 0
        /// keeps its pos.
        /// </summary>
        public void EditTempos(IDictionary<ISongTempo, SongTempo> edits)
        {
            if (edits.All(pair => pair.Key.IsEqual(pair.Value)))
            {
                return;
            }
            foreach (var pair in edits)
            {
                if (pair.Key.Pos == 0)
                {
                    pair.Value.Pos = 0;
                }
                pair.Value.Selected = pair.Key.Selected;
            }
            Replace(edits.Keys.Cast<SongTempo>().ToList(), edits.Values.ToList());
        }

        /// <summary>
        /// Shifts every selected tempo; a selection that holds the pos-0 tempo, or that would go
        /// before pos 0, does not move.
        /// </summary>
        public void MoveSelectedTempos(int posOffset)
        {
            var selected = CurrentAppModel.TempoList.Where(t => t.Selected).ToList();
            if (posOffset == 0 || selected.Count == 0 || selected.Any(t => t.Pos == 0 || t.Pos + posOffset < 0))
            {
                return;
            }
            Replace(selected, selected.Select(t => new SongTempo(t.Pos + posOffset, t.Tempo) { Selected = true }).ToList());
        }

        /// <summary>
        /// Deletes the selected tempos except the one at pos 0.
        /// </summary>
        internal void DeleteSelectedTempos()
        {
            var selected = CurrentAppModel.TempoList.Where(t => t.Selected && t.Pos != 0).ToList();
            if (selected.Count > 0)
            {
                Replace(selected, new List<SongTempo>());
            }
        }

        /// <summary>
        /// The removed tempos go out and the added ones come in, replacing those already at their
        /// positions.
        /// </summary>
        private void Replace(List<SongTempo> removed, List<SongTempo> added)
        {
            var list = CurrentAppModel.TempoList;
            removed.AddRange(list.Where(t => !removed.Contains(t) && added.Any(a => a.Pos == t.Pos)));
            ChangeAction.PushReplace(list, removed, added, () => TempoChangedEvent?.Invoke(this, new ToolEventArgs("tempo_changed")));
        }
    }
}
