using System;
using System.Collections.Generic;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;

namespace SingingTool.Controller.TrackAct
{
    /// <summary>
    /// One undoable change of tracks, tempos or time signatures: doIt makes the change and tells the
    /// views, undoIt takes it back and tells them too.
    /// </summary>
    internal class ChangeAction : ToolAction
    {
        private readonly Action _doIt;
        private readonly Action _undoIt;

        public ChangeAction(Action doIt, Action undoIt)
        {
            _doIt = doIt;
            _undoIt = undoIt;
        }

        public override void Do()
        {
            _doIt();
        }

        public override void Undo()
        {
            _undoIt();
        }

        /// <summary>
        /// Pushes the change through the history; false when guidance refuses it.
        /// </summary>
        public static bool Push(Action doIt, Action undoIt)
        {
            return HistoryMgr.Instance.DoAction(new ChangeAction(doIt, undoIt));
        }

        /// <summary>
        /// Takes the removed items out of the sorted list and puts the added ones in; undo swaps
        /// them back. changed runs after each of the two.
        /// </summary>
        public static bool PushReplace<T>(SerialOverlapableItemList<T> list, IList<T> removed, IList<T> added, Action changed)
            where T : class, IOverlapable, IComparable
        {
            return Push(() => Replace(list, removed, added, changed), () => Replace(list, added, removed, changed));
        }

        private static void Replace<T>(SerialOverlapableItemList<T> list, IList<T> outItems, IList<T> inItems, Action changed)
            where T : class, IOverlapable, IComparable
        {
            foreach (var item in outItems)
            {
                list.Remove(item);
            }
            list.InsertListItemsInOrder(inItems);
            changed();
        }
    }
}
