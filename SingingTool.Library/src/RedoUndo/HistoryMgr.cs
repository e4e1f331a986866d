using System;
using System.Collections.Generic;
using SingingTool.Const;

namespace SingingTool.Library.RedoUndo
{
    /// <summary>
    /// The undo and redo history of the open project. Every change a user makes is done through
    /// DoAction; the undo list keeps at most MaxOperationStackLength actions, the oldest going
    /// first, and the redo list holds only what was undone from it.
    /// The save point is the undo depth at the last save, so the title and the save prompts can
    /// tell whether the project differs from its file.
    /// </summary>
    public class HistoryMgr
    {
        public static HistoryMgr Instance { get; } = new HistoryMgr();

        public static event EventHandler<ToolEventArgs> ChangeRedoUndoEvent;

        /// <summary>
        /// Consulted while IsInGuidanceMode is set.
        /// </summary>
        public static IGuidanceMgr GuidanceMgr { get; set; }

        private readonly LinkedList<ToolAction> _undoList = new LinkedList<ToolAction>();
        private readonly LinkedList<ToolAction> _redoList = new LinkedList<ToolAction>();

        /// <summary>
        /// Undo depth at the last save; -1 once that state can no longer be reached.
        /// </summary>
        private int _savePointDepth;

        public bool IsInGuidanceMode { get; set; }

        /// <summary>
        /// Does the action and records it, dropping what could be redone. While guiding, only the
        /// action that the current step expects is done, and guidance then moves to its next step;
        /// any other action is refused and false is returned.
        /// </summary>
        public bool DoAction(ToolAction action)
        {
            ToolAction expected = null;
            if (IsInGuidanceMode)
            {
                expected = GuidanceMgr?.GetCurrentStepAction();
                if (expected == null || !expected.IsSameAs(action))
                {
                    return false;
                }
            }

            action.Do();
            if (_savePointDepth > _undoList.Count)
            {
                _savePointDepth = -1;
            }
            _redoList.Clear();
            _undoList.AddLast(action);
            if (_undoList.Count > ToolConstValues.MaxOperationStackLength)
            {
                _undoList.RemoveFirst();
                if (_savePointDepth >= 0)
                {
                    _savePointDepth--;
                }
            }
            RaiseChangeRedoUndo();

            if (expected != null)
            {
                GuidanceMgr.GotoNextStep();
            }
            return true;
        }

        public void Undo()
        {
            if (_undoList.Count == 0)
            {
                return;
            }
            var action = _undoList.Last.Value;
            _undoList.RemoveLast();
            action.Undo();
            _redoList.AddLast(action);
            RaiseChangeRedoUndo();
        }

        public void Redo()
        {
            if (_redoList.Count == 0)
            {
                return;
            }
            var action = _redoList.Last.Value;
            _redoList.RemoveLast();
            action.Redo();
            _undoList.AddLast(action);
            RaiseChangeRedoUndo();
        }

        /// <summary>
        /// Forgets the whole history; a project just created or opened is on its save point.
        /// </summary>
        public void Clear()
        {
            _undoList.Clear();
            _redoList.Clear();
            _savePointDepth = 0;
            RaiseChangeRedoUndo();
        }

        public void SetSavePoint()
        {
            _savePointDepth = _undoList.Count;
            RaiseChangeRedoUndo();
        }

        /// <summary>
        /// A project recovered from a backup is on no save point until it is saved.
        /// </summary>
        public void ClearSavePoint()
        {
            _savePointDepth = -1;
            RaiseChangeRedoUndo();
        }

        public bool IsOnSavePoint()
        {
            return _undoList.Count == _savePointDepth;
        }

        public bool IsUndoListEmpty()
        {
            return _undoList.Count == 0;
        }

        public bool IsRedoListEmpty()
        {
            return _redoList.Count == 0;
        }

        private void RaiseChangeRedoUndo()
        {
            ChangeRedoUndoEvent?.Invoke(this, new ToolEventArgs(null));
        }
    }
}
