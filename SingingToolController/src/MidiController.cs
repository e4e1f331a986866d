using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using NAudio.Midi;
using SingingTool.Const;
using SingingTool.Controller.Interface;
using SingingTool.Controller.NoteAct;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// MIDI files: the notes of one track of a file into the active singing track, and the tempos,
    /// time signatures and notes of the active singing track out to a file. MIDI time 0 is the end
    /// of the head bar, and a MIDI note number is the key index.
    /// </summary>
    public class MidiController : BaseController
    {
        private const int TicksPerQuarter = ToolConstValues.NposPerQuarter;

        /// <summary>
        /// The keyboard names key 0 C-2 (ToolConstValues.PianoGroupStartIndex), so MIDI note 60,
        /// C4, is key 72.
        /// </summary>
        private const int MidiNoteToKeyOffset = 12;

        public static MidiController Instance { get; } = new MidiController();

        public static IMidiSelectWinMgr MidiSelectWinMgr { private get; set; }

        private MidiController() : base()
        {
        }

        /// <summary>
        /// Asks for a file and one of its tracks that has notes, then adds those notes to the active
        /// singing track as one undoable step; a file that is not MIDI is refused with a warning.
        /// </summary>
        public void DoImportMidiTrack()
        {
            if (GetActiveSingingTrack() is not SingingTrack track)
            {
                return;
            }
            string path = MidiSelectWinMgr.SelectMidiFile();
            if (path == null)
            {
                return;
            }
            MidiFile midi;
            try
            {
                midi = new MidiFile(path, false);
            }
            catch (Exception)
            {
                ValidationController.WarningMessageMgr?.ShowWarning("所选文件不是MIDI文件，请重新选择");
                return;
            }
            var noteTracks = Enumerable.Range(0, midi.Tracks)
                .Select(i => (Index: i, Notes: midi.Events[i].OfType<NoteOnEvent>().Where(e => e.OffEvent != null && e.Velocity > 0).ToList()))
                .Where(t => t.Notes.Count > 0).ToList();
            int picked = MidiSelectWinMgr.SelectMidiTrack(noteTracks.Select(t => (t.Index, GetTrackName(midi.Events[t.Index]), t.Notes.Count)).ToList());
            if (picked < 0)
            {
                return;
            }
            double posPerTick = (double)TicksPerQuarter / midi.DeltaTicksPerQuarterNote;
            var notes = noteTracks[picked].Notes
                .Select(e => new Note((int)(e.AbsoluteTime * posPerTick), (int)(e.NoteLength * posPerTick), e.NoteNumber + MidiNoteToKeyOffset)).ToList();
            var action = new NoteAction();
            action.AddNotes(notes, track);
            HistoryMgr.Instance.DoAction(action);
        }

        /// <summary>
        /// False when there is no singing track or the file cannot be written.
        /// </summary>
        public bool WriteMidiFile(string path)
        {
            ISingingTrack track = GetActiveSingingTrack();
            if (track == null)
            {
                return false;
            }
            int head = Model.AppModel.GetInvalidHeadBarsLenInPos();
            var events = new MidiEventCollection(1, TicksPerQuarter);
            IList<MidiEvent> conductor = events.AddTrack();
            foreach (var tempo in AppModel.ReadOnlyTempoList)
            {
                // Tempo is kept times 100; MIDI keeps microseconds per quarter.
                conductor.Add(new TempoEvent((int)(6000000000L / tempo.Tempo), Math.Max(0, tempo.Pos - head)));
            }
            foreach (var beat in AppModel.ReadOnlyBeatList)
            {
                int pos = AppController.Instance.GetPosWithBarBeat(beat.BarIndex, 0) - head;
                conductor.Add(new TimeSignatureEvent(Math.Max(0, pos), beat.BeatSize.X, BitOperations.Log2((uint)beat.BeatSize.Y), 24, 8));
            }
            IList<MidiEvent> notes = events.AddTrack();
            notes.Add(new TextEvent(track.Name, MetaEventType.SequenceTrackName, 0));
            foreach (var note in track.ReadOnlyNoteList)
            {
                var noteOn = new NoteOnEvent(note.StartPos - head, 1, note.KeyIndex - MidiNoteToKeyOffset, 100, note.WidthPos);
                notes.Add(noteOn);
                notes.Add(noteOn.OffEvent);
            }
            events.PrepareForExport();
            try
            {
                MidiFile.Export(path, events);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        private static string GetTrackName(IList<MidiEvent> trackEvents)
        {
            return trackEvents.OfType<TextEvent>().FirstOrDefault(e => e.MetaEventType == MetaEventType.SequenceTrackName)?.Text ?? string.Empty;
        }
    }
}
