/*
 * Sets one vibrato style and range on a list of notes as one undoable step. Each note's own pair
 * is recorded when the action is built, and Undo restores the pairs by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;

namespace SingingTool.Controller.RedoUndo
{
    /// <summary>
    /// Gives notes a vibrato shape and range; undo gives each note back its own.
    /// </summary>
    public class NoteVibratoAction : ToolAction
    {
        private readonly List<Note> _notes;
        private readonly List<(VibratoStyle Style, VibratoPercentInfo Range)> _old;
        private readonly VibratoStyle _style;
        private readonly VibratoPercentInfo _range;
        private readonly Action _changed;

        public NoteVibratoAction(List<Note> notes, VibratoStyle style, VibratoPercentInfo range, Action changed)
        {
            _notes = notes;
            // Undo pairs _old[i] with _notes[i], so the notes list must keep its order and
            // contents between construction and undo.
            _old = notes.Select(n => (n.Vibrato, n.VibratoPercentInfo)).ToList();
            _style = style;
            _range = range;
            _changed = changed;
        }

        public override void Do()
        {
            foreach (var note in _notes)
            {
                // Every note gets its own copies of the style and range, so editing one note's
                // vibrato later does not reach the other notes or the values stored for redo.
                var style = new VibratoStyle();
                style.Clone(_style);
                note.Vibrato = style;
                note.VibratoPercentInfo = new VibratoPercentInfo { StartPercent = _range.StartPercent, EndPercent = _range.EndPercent };
            }
            _changed();
        }

        public override void Undo()
        {
            for (int i = 0; i < _notes.Count; i++)
            {
                // Undo puts back the original objects themselves, not copies of them.
                _notes[i].Vibrato = _old[i].Style;
                _notes[i].VibratoPercentInfo = _old[i].Range;
            }
            _changed();
        }
    }
}
