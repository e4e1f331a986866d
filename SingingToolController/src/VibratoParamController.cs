using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller.RedoUndo;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// The vibrato being edited on notes: its shape (an amplitude and a frequency curve over the
    /// vibrato's length) and its range, the part of the note it covers. Amplitude value
    /// VibratoStyle.MaxValue swings the pitch by MaxAmplitude either way, frequency value MaxValue
    /// is MaxFrequencyInHz.
    /// </summary>
    public partial class VibratoParamController : BaseController
    {
        public static VibratoParamController Instance { get; } = new VibratoParamController();

        public static event EventHandler<ToolEventArgs> ChangeEditingVibratoEvent;
        public static event EventHandler<ToolEventArgs> ChangeEditingVibratoStyleEvent;

        private const int MaxAmplitude = 100;
        private const float MaxFrequencyInHz = 10;
        private const int ValueStep = 20;
        private const float MinRangePercent = 0.05f;
        private const int SampleStepPos = 5;

        private List<INote> _notes = new List<INote>();
        private INote _anchorNote;
        private VibratoPercentInfo _range = new VibratoPercentInfo();
        private VibratoPercentInfo _recordedRange = new VibratoPercentInfo();

        private VibratoParamController()
        {
        }

        public VibratoStyle EditingVibrato { get; } = new VibratoStyle();

        /// <summary>
        /// Starts editing the notes' vibrato from the anchor note's: its shape, or the default
        /// preset's, and its range, or from 30% of the note to its end.
        /// </summary>
        public void InitForEditingVibrato(List<INote> notes, INote anchorNote)
        {
            _notes = notes;
            _anchorNote = anchorNote;
            var note = (Note)anchorNote;
            var presets = VibratoPresetController.Instance;
            EditingVibrato.Clone(note.Vibrato ?? presets.VibratoPresetList[presets.GetIndexOfDefaultPreset()].VibratoStyle);
            _range = note.VibratoPercentInfo == null
                ? new VibratoPercentInfo { StartPercent = 0.3f, EndPercent = 1 }
                : new VibratoPercentInfo { StartPercent = note.VibratoPercentInfo.StartPercent, EndPercent = note.VibratoPercentInfo.EndPercent };
            ChangeEditingVibratoEvent?.Invoke(this, new ToolEventArgs(null));
        }

        public IReadOnlyCollection<INote> GetEditingVibratoNoteList()
        {
            return _notes;
        }

        public IReadOnlyList<LineParamNode> GetEditingVibratoNodeListForNote(INote note)
        {
            return GetVibratoNodeList(note, EditingVibrato, _range);
        }

        /// <summary>
        /// The note's pitch with the vibrato over its range: the key's pitch plus a sine whose
        /// amplitude and frequency follow the curves (inverted for anti-phase).
        /// </summary>
        public static IReadOnlyList<LineParamNode> GetVibratoNodeList(INote note, VibratoStyle vibrato, VibratoPercentInfo range)
        {
            int pitch = note.KeyIndex * ToolConstValues.PitchSizePerKey;
            GetRangePos(note, range, out int startPos, out int endPos);
            PosTimeConverter converter = TimeController.Instance.Converter;
            vibrato.AmpLine.InitLinearInterp();
            vibrato.FreqLine.InitLinearInterp();
            var nodes = new List<LineParamNode> { new LineParamNode(note.StartPos, pitch) };
            double phase = 0;
            float time = converter.GetTime(startPos);
            for (int pos = startPos; pos <= endPos; pos += SampleStepPos)
            {
                int x = VibratoStyle.MinPos + (int)((long)(pos - startPos) * (VibratoStyle.MaxPos - VibratoStyle.MinPos) / Math.Max(1, endPos - startPos));
                float nextTime = converter.GetTime(pos);
                phase += 2 * Math.PI * vibrato.FreqLine.InterpValueAtPos(x) * MaxFrequencyInHz / VibratoStyle.MaxValue * (nextTime - time);
                time = nextTime;
                double swing = Math.Sin(phase) * vibrato.AmpLine.InterpValueAtPos(x) * MaxAmplitude / VibratoStyle.MaxValue;
                nodes.Add(new LineParamNode(pos, pitch + (int)(vibrato.IsAntiPhase ? -swing : swing)));
            }
            nodes.Add(new LineParamNode(note.StartPos + note.WidthPos, pitch));
            return nodes;
        }

        /// <summary>
        /// Remembers the range as it is when a drag starts; the offsets are taken from it.
        /// </summary>
        public void RecordStartVibratoRangeInfo()
        {
            _recordedRange = new VibratoPercentInfo { StartPercent = _range.StartPercent, EndPercent = _range.EndPercent };
        }

        /// <summary>
        /// Moves the range's start, end or both by posOffset from where the drag started, keeping it
        /// inside the anchor note and at least MinRangePercent of it long.
        /// </summary>
        public void OffsetVibratoRange(double posOffset, bool moveStart, bool moveEnd)
        {
            float offset = (float)(posOffset / _anchorNote.WidthPos);
            float start = _recordedRange.StartPercent, end = _recordedRange.EndPercent;
            if (moveStart && moveEnd)
            {
                offset = Math.Clamp(offset, -start, 1 - end);
                _range = new VibratoPercentInfo { StartPercent = start + offset, EndPercent = end + offset };
            }
            else if (moveStart)
            {
                _range = new VibratoPercentInfo { StartPercent = Math.Clamp(start + offset, 0, end - MinRangePercent), EndPercent = end };
            }
            else
            {
                _range = new VibratoPercentInfo { StartPercent = start, EndPercent = Math.Clamp(end + offset, start + MinRangePercent, 1) };
            }
            RaiseEditingVibratoChanged();
        }

        public void IncreaseAmplitude()
        {
            StepValues(EditingVibrato.AmpLine, ValueStep);
        }

        public void DecreaseAmplitude()
        {
            StepValues(EditingVibrato.AmpLine, -ValueStep);
        }

        public void IncreaseFrequency()
        {
            StepValues(EditingVibrato.FreqLine, ValueStep);
        }

        public void DecreaseFrequency()
        {
            StepValues(EditingVibrato.FreqLine, -ValueStep);
        }

        /// <summary>
        /// Takes the dialog's shape; only the canvas repaints, the dialog already has it.
        /// </summary>
        public void RefreshEditingVibrato(VibratoStyle style)
        {
            EditingVibrato.Clone(style);
            ChangeEditingVibratoEvent?.Invoke(this, new ToolEventArgs(null));
        }

        /// <summary>
        /// Gives every editing note a copy of the shape and the range, as one undoable step.
        /// </summary>
        public void UpdateEditingNotesVibrato(VibratoStyle style)
        {
            if (_notes.Count == 0)
            {
                return;
            }
            var copy = new VibratoStyle();
            copy.Clone(style);
            HistoryMgr.Instance.DoAction(new NoteVibratoAction(_notes.Cast<Note>().ToList(), copy, _range, () =>
            {
                NotesParamController.RaiseParamNoteChanged(this);
                PitchParamController.RaisePitchChanged();
            }));
        }

        private static void GetRangePos(INote note, VibratoPercentInfo range, out int startPos, out int endPos)
        {
            startPos = note.StartPos + (int)(note.WidthPos * range.StartPercent);
            endPos = note.StartPos + (int)(note.WidthPos * range.EndPercent);
        }

        /// <summary>
        /// Adds step to every point of the curve between its bound nodes, within MinValue..MaxValue.
        /// </summary>
        private void StepValues(LineParam line, int step)
        {
            for (var node = line.Begin.Next; node != line.End.Previous; node = node.Next)
            {
                node.Value = new LineParamNode(node.Value.Pos, Math.Clamp(node.Value.Value + step, VibratoStyle.MinValue, VibratoStyle.MaxValue));
            }
            RaiseEditingVibratoChanged();
        }

        private void RaiseEditingVibratoChanged()
        {
            ChangeEditingVibratoEvent?.Invoke(this, new ToolEventArgs(null));
            ChangeEditingVibratoStyleEvent?.Invoke(this, new ToolEventArgs(null));
        }
    }
}
