using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller.TrackAct;
using SingingTool.Library;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Controller
{
    /// <summary>
    /// The time signature list: insert, edit, move (by whole bars) and delete, each change one
    /// undoable step. The time signature at bar 0 always stays: it can be edited, but neither
    /// deleted nor moved.
    /// </summary>
    public class BeatController : BaseController
    {
        public static BeatController Instance { get; } = new BeatController();

        public static event EventHandler<ToolEventArgs> BeatChangedEvent;

        private BeatController() : base()
        {
        }

        /// <summary>
        /// Sorted by bar; the first one is at bar 0.
        /// </summary>
        public IReadOnlyList<ISongBeat> GetBeatList()
        {
            return AppModel.ReadOnlyBeatList;
        }

        /// <summary>
        /// Sorted by bar, so [0] is the leftmost.
        /// </summary>
        public IList<ISongBeat> GetAllSelectedBeats()
        {
            return CurrentAppModel.BeatList.Where(b => b.Selected).ToList<ISongBeat>();
        }

        public int GetPosWithBarBeat(int bar, int beat)
        {
            return AppController.Instance.GetPosWithBarBeat(bar, beat);
        }

        public void ParsePosToBarBeatPos(int pos, out int bar, out int beat, out int posIndex)
        {
            AppController.Instance.ParsePosToBarBeatPos(pos, out bar, out beat, out posIndex);
        }

        /// <summary>
        /// A time signature already at the same bar is replaced.
        /// </summary>
        public void InsertBeat(SongBeat beat)
        {
            Replace(new List<SongBeat>(), new List<SongBeat> { beat });
        }

        /// <summary>
        /// Each key is replaced by its value, which keeps the key's selection; the time signature
        /// at bar 0 keeps its bar.
        /// </summary>
        public void EditBeats(IDictionary<ISongBeat, SongBeat> edits)
        {
            if (edits.All(pair => pair.Key.BarIndex == pair.Value.BarIndex
                && pair.Key.BeatSize.X == pair.Value.BeatSize.X && pair.Key.BeatSize.Y == pair.Value.BeatSize.Y))
            {
                return;
            }
            foreach (var pair in edits)
            {
                if (pair.Key.BarIndex == 0)
                {
                    pair.Value.BarIndex = 0;
                }
                pair.Value.Selected = pair.Key.Selected;
            }
            Replace(edits.Keys.Cast<SongBeat>().ToList(), edits.Values.ToList());
        }

        /// <summary>
        /// Shifts every selected time signature by whole bars; a selection that holds the bar-0
        /// one, or that would go before bar 0, does not move.
        /// </summary>
        public void MoveSelectedBeats(int barOffset)
        {
            var selected = CurrentAppModel.BeatList.Where(b => b.Selected).ToList();
            if (barOffset == 0 || selected.Count == 0 || selected.Any(b => b.BarIndex == 0 || b.BarIndex + barOffset < 0))
            {
                return;
            }
            Replace(selected, selected.Select(b => new SongBeat(b.BeatSize.X, b.BeatSize.Y, b.BarIndex + barOffset) { Selected = true }).ToList());
        }

        /// <summary>
        /// Deletes the selected time signatures except the one at bar 0.
        /// </summary>
        internal void DeleteSelectedBeats()
        {
            var selected = CurrentAppModel.BeatList.Where(b => b.Selected && b.BarIndex != 0).ToList();
            if (selected.Count > 0)
            {
                Replace(selected, new List<SongBeat>());
            }
        }

        /// <summary>
        /// The removed time signatures go out and the added ones come in, replacing those already
        /// at their bars.
        /// </summary>
        private void Replace(List<SongBeat> removed, List<SongBeat> added)
        {
            var list = CurrentAppModel.BeatList;
            removed.AddRange(list.Where(b => !removed.Contains(b) && added.Any(a => a.BarIndex == b.BarIndex)));
            ChangeAction.PushReplace(list, removed, added, () => BeatChangedEvent?.Invoke(this, new ToolEventArgs("beat_changed")));
        }
    }
}
