using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using SingingTool.Controller.NoteAct;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// Cut, copy and paste of the selected notes of the active singing track together with the
    /// segments of its edited pitch, volume, breath and gender lines under them. The clipboard is
    /// held in this process as a serialized ParamNotesInfo, so each paste makes new notes.
    /// </summary>
    public class ClipboardController : BaseController
    {
        public static ClipboardController Instance { get; } = new ClipboardController();

        private byte[] _data;

        private ClipboardController() : base()
        {
        }

        public bool IsClipboardContainData()
        {
            return _data != null;
        }

        public void Copy()
        {
            var track = GetActiveSingingTrack() as SingingTrack;
            List<Note> notes = EditWinController.Instance.GetAllSelectedNotes().Cast<Note>().ToList();
            if (track == null || notes.Count == 0)
            {
                return;
            }
            int from = notes.Min(n => n.StartPos);
            int to = notes.Max(n => n.StartPos + n.WidthPos);
            var info = new ParamNotesInfo(notes, Segment(track.EditedPitchLine, from, to), Segment(track.EditedVolumeLine, from, to),
                Segment(track.EditedBreathLine, from, to), Segment(track.EditedGenderLine, from, to), null);
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, info);
                _data = stream.ToArray();
            }
        }

        /// <summary>
        /// Copy, then delete the notes (one undo step).
        /// </summary>
        public void Cut()
        {
            Copy();
            EditWinController.Instance.DeleteNotes(EditWinController.Instance.GetAllSelectedNotes());
        }

        /// <summary>
        /// Puts the copied notes and line segments into the active track, the first note at the
        /// play cursor (at the end of the head bars when the cursor is inside them), as one undo
        /// step.
        /// </summary>
        public void Paste()
        {
            var track = GetActiveSingingTrack() as SingingTrack;
            if (track == null || _data == null)
            {
                return;
            }
            ParamNotesInfo info;
            using (var stream = new MemoryStream(_data))
            {
                info = (ParamNotesInfo)new BinaryFormatter().Deserialize(stream);
            }
            int offset = Math.Max(0, (int)AppStatus.PlayCursorPos - Model.AppModel.GetInvalidHeadBarsLenInPos()) - info.SelectedNoteList.Min(n => n.ActualStartPos);
            foreach (Note note in info.SelectedNoteList)
            {
                note.ActualStartPos += offset;
            }
            var action = new NoteAction();
            action.AddNotes(info.SelectedNoteList, track);
            PasteSegment(action, track.EditedPitchLine, info.PitchLineParam, offset, PitchParamController.RaisePitchChanged);
            PasteSegment(action, track.EditedVolumeLine, info.VolumeLineParam, offset, () => VolumeController.RaiseChangeVolume(this));
            PasteSegment(action, track.EditedBreathLine, info.BreathLineParam, offset, () => BreathController.RaiseChangeBreath(this));
            PasteSegment(action, track.EditedGenderLine, info.GenderLineParam, offset, () => GenderController.RaiseChangeGender(this));
            HistoryMgr.Instance.DoAction(action);
        }

        private static LineParam Segment(LineParam line, int from, int to)
        {
            var segment = new LineParam();
            for (var node = line.Begin; node != line.End; node = node.Next)
            {
                if (node.Value.Pos >= from && node.Value.Pos <= to)
                {
                    segment.PushBack(node.Value);
                }
            }
            return segment;
        }

        /// <summary>
        /// The segment replaces what the line holds over its range.
        /// </summary>
        private static void PasteSegment(NoteAction action, LineParam line, LineParam segment, int offset, Action changed)
        {
            if (segment.Length() == 0)
            {
                return;
            }
            segment.OffsetNodesPosValue(offset, 0, 0);
            LineParam content = line.Copy();
            content.ReplaceParamNodesInPosRange(segment.Begin.Value.Pos, segment.Back.Pos, segment);
            action.SetLineContent(line, content, changed);
        }
    }
}
