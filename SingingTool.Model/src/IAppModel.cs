/*
 * Exposes a read-only view of project data: the file path, key-name numbering settings, quantize
 * length and triplet flag, and the tempo, beat and track lists. The lists are typed as
 * IReadOnlyList, so consumers cannot change them through this interface.
 */
using SingingTool.Model.SingingGeneralConcept;
using System.Collections.Generic;

namespace SingingTool.Model
{
    public interface IAppModel
    {
        string ProjectFilePath { get; }
        bool IsNumerialKeyName { get; }
        int FirstNumerialKeyNameAtIndex { get; }
        int QuantizeLengthInPos { get; }
        bool IsTriplet { get; }
        IReadOnlyList<ISongTempo> ReadOnlyTempoList { get; }
        IReadOnlyList<ISongBeat> ReadOnlyBeatList { get; }
        IReadOnlyList<ITrack> ReadOnlyTrackList { get; }
    }
}
