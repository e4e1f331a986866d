using System;
using SingingTool.Const;
using SingingTool.Controller.RedoUndo;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// The pitch lines of the active singing track: the base pitch its notes give, and the line
    /// the user drew over it, where DirectCurrentPitchValue means "the base pitch here".
    /// </summary>
    public class PitchParamController : BaseController
    {
        public static PitchParamController Instance { get; } = new PitchParamController();

        public static event EventHandler<ToolEventArgs> ChangePitchEvent;

        private PitchParamController()
        {
        }

        /// <summary>
        /// Each note holds its key's pitch over its length; null when the track has no notes.
        /// </summary>
        public LineParam GetBasePitchLineInActiveSingingTrack()
        {
            var notes = GetActiveSingingTrack()?.ReadOnlyNoteList;
            if (notes == null || notes.Count == 0)
            {
                return null;
            }
            var line = new LineParam();
            int lastPos = int.MinValue;
            foreach (INote note in notes)
            {
                int value = note.KeyIndex * ToolConstValues.PitchSizePerKey;
                // An overlapping note starts where the one before it ends, so the line stays in order.
                lastPos = Math.Max(note.StartPos, lastPos);
                line.PushBack(new LineParamNode(lastPos, value));
                lastPos = Math.Max(note.StartPos + note.WidthPos, lastPos);
                line.PushBack(new LineParamNode(lastPos, value));
            }
            return line;
        }

        public LineParam GetEditedPitchLineInActiveSingingTrack()
        {
            return (GetActiveSingingTrack() as SingingTrack)?.EditedPitchLine;
        }

        /// <summary>
        /// The stroke replaces the edited pitch line from its first to its last position, as one
        /// undoable step.
        /// </summary>
        public void EditPitchLine(LineParam stroke)
        {
            LineParam line = GetEditedPitchLineInActiveSingingTrack();
            if (line != null)
            {
                HistoryMgr.Instance.DoAction(new LineParamEditAction(line, stroke, RaisePitchChanged));
            }
        }

        internal static void RaisePitchChanged()
        {
            ChangePitchEvent?.Invoke(Instance, new ToolEventArgs(null));
        }
    }
}
