/*
 * A single shared instance runs the two modal steps of MIDI import: choosing a .mid or .midi file,
 * then choosing one track from rows built from the caller's list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using SingingTool.Controller.Interface;
using SingingTool.Module.Dialogs;

namespace SingingTool.Module
{
    /// <summary>
    /// The windows of MIDI import: an open-file dialog for the file, SelectMidiTrackDlg for the track.
    /// </summary>
    public class MidiSelectWinMgr : IMidiSelectWinMgr
    {
        public static MidiSelectWinMgr Instance { get; } = new MidiSelectWinMgr();

        private MidiSelectWinMgr()
        {
        }

        public string SelectMidiFile()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "MIDI文件|*.mid;*.midi",
                Title = "导入MIDI",
            };
            // A cancelled or closed dialog gives null instead of a path.
            return openFileDialog.ShowDialog() == true ? openFileDialog.FileName : null;
        }

        public int SelectMidiTrack(IList<(int Id, string TrackName, int NoteCount)> tracks)
        {
            // Each caller tuple becomes one row, in the same order, carrying its Id, name and note
            // count.
            var rows = tracks.Select(t => new SelectMidiTrackViewModel { Id = t.Id, TrackName = t.TrackName, NoteCount = t.NoteCount }).ToList();
            var dialog = new SelectMidiTrackDlg(rows);
            // Gives -1 when the track dialog is cancelled; otherwise it returns the dialog's
            // SelectedTrackIndex.
            return dialog.ShowDialog() == true ? dialog.SelectedTrackIndex : -1;
        }
    }
}
