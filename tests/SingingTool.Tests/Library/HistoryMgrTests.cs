/*
 * Checks the shared undo/redo history using Step actions that push and pop numbers on one list, so
 * the list always shows which actions are applied. The test counts raises of the static change
 * event through a local handler. In finally it removes that handler and clears the history,
 * because HistoryMgr.Instance is one object shared by every test that uses it.
 */
using System.Collections.Generic;
using SingingTool.Library.RedoUndo;
using Xunit;

namespace SingingTool.Tests.Library
{
    public class HistoryMgrTests
    {
        /// <summary>
        /// Appends its number to a shared list.
        /// </summary>
        private class Step : ToolAction
        {
            private readonly List<int> _done;
            private readonly int _number;

            public Step(List<int> done, int number)
            {
                _done = done;
                _number = number;
            }

            public override void Do() => _done.Add(_number);

            /// <summary>
            /// Popping the last entry is correct only because the history undoes actions in the
            /// reverse order of Do.
            /// </summary>
            public override void Undo() => _done.RemoveAt(_done.Count - 1);
        }

        /// <summary>
        /// The singleton keeps its lists between tests, which is why the test starts and ends with
        /// Clear.
        /// </summary>
        private readonly HistoryMgr _history = HistoryMgr.Instance;

        [Fact]
        public void UndoKeepsTheLastHundredActionsAndTracksTheSavePoint()
        {
            var done = new List<int>();
            int events = 0;
            // A named local function gives the same delegate to both the add and the remove.
            void Count(object sender, SingingTool.Library.ToolEventArgs e) => events++;
            HistoryMgr.ChangeRedoUndoEvent += Count;
            try
            {
                _history.Clear();
                Assert.True(_history.IsOnSavePoint());
                // There are 101 actions against a limit of 100, so 100 undos still leave action 1
                // applied.
                for (int i = 1; i <= 101; i++)
                {
                    _history.DoAction(new Step(done, i));
                }
                Assert.False(_history.IsOnSavePoint());
                _history.SetSavePoint();
                while (!_history.IsUndoListEmpty())
                {
                    _history.Undo();
                }
                // The first action fell off the list.
                Assert.Equal(new[] { 1 }, done);
                Assert.False(_history.IsOnSavePoint());
                // The count is one raise for Clear, one per DoAction, one for SetSavePoint and one
                // per Undo.
                Assert.Equal(1 + 101 + 1 + 100, events);

                // 100 redos bring the history back to the state where SetSavePoint was called.
                for (int i = 0; i < 100; i++)
                {
                    _history.Redo();
                }
                Assert.True(_history.IsRedoListEmpty());
                Assert.True(_history.IsOnSavePoint());

                // Undo then a new action: the saved state can no longer be reached.
                _history.Undo();
                _history.DoAction(new Step(done, 200));
                _history.Undo();
                Assert.False(_history.IsOnSavePoint());
                // After the redos the list holds 1 to 101. The undo leaves 1 to 100, and 200 is
                // added and then undone. That leaves 100 entries, and action 101 can no longer be
                // redone.
                Assert.Equal(100, done.Count);
            }
            finally
            {
                HistoryMgr.ChangeRedoUndoEvent -= Count;
                _history.Clear();
            }
        }
    }
}
