/*
 * Sets a note's phone timing as one undoable step, calling the given callback after both Do and
 * Undo so listeners can refresh.
 */
using System;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;

namespace SingingTool.Controller.RedoUndo
{
    /// <summary>
    /// Gives a note new phone timing; undo gives it back the old.
    /// </summary>
    public class NotePhoneInfoAction : ToolAction
    {
        private readonly Note _note;
        private readonly NotePhoneInfo _old;
        private readonly NotePhoneInfo _new;
        private readonly Action _changed;

        public NotePhoneInfoAction(Note note, NotePhoneInfo info, Action changed)
        {
            _note = note;
            // The old timing is read when the action is built, so it must be built before the note
            // changes; null here means the note goes back to the default timing on undo.
            _old = note.NotePhoneInfo;
            _new = info;
            _changed = changed;
        }

        public override void Do()
        {
            _note.NotePhoneInfo = _new;
            _changed();
        }

        public override void Undo()
        {
            _note.NotePhoneInfo = _old;
            _changed();
        }
    }
}
