using System.Collections.Generic;

namespace SingingTool.Controller.Interface
{
    /// <summary>
    /// Lets the user pick a MIDI file and one of its tracks (App hands in the windows that do it).
    /// </summary>
    public interface IMidiSelectWinMgr
    {
        /// <summary>
        /// The path of the picked file, or null.
        /// </summary>
        string SelectMidiFile();

        /// <summary>
        /// Shows the tracks (number, name, note count); the index in the list of the picked one, or
        /// -1.
        /// </summary>
        int SelectMidiTrack(IList<(int Id, string TrackName, int NoteCount)> tracks);
    }
}
