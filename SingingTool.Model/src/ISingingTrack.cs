/*
 * Extends ITrack with the AI singer identifier, a reverb preset and its level in decibels, and a
 * read-only list of notes.
 */
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Library.UI;
using System.Collections.Generic;


namespace SingingTool.Model
{
    public interface ISingingTrack : ITrack, IReadOnlySelectable,IUniqueHashDataProvider
    {
        string AISingerId { get; }
        ReverbPreset ReverbPreset { get; }
        int ReverbDecibel { get; }
        IReadOnlyList<INote> ReadOnlyNoteList { get; }
    }
}
