/*
 * Bundles a note selection with its pitch, volume, breath, gender and power parameter lines into
 * one serializable object whose properties are fixed by the constructor.
 */
using System;
using System.Collections.Generic;
using SingingTool.Model.Line;

namespace SingingTool.Model
{
    /// <summary>
    /// 存储一个成功音节内的相关值
    /// </summary>
    [Serializable]
    public class ParamNotesInfo
    {
        public List<Note> SelectedNoteList { get; }
        public LineParam PitchLineParam { get; }
        public LineParam VolumeLineParam { get; }
        public LineParam BreathLineParam { get; }
        public LineParam GenderLineParam { get; }
        public LineParam PowerLineParam { get; }

        public ParamNotesInfo(List<Note> selectedNoteList, LineParam pitchLineParam, LineParam volumeLineParam, LineParam breathLineParam, LineParam genderLineParam, LineParam powerLineParam)
        {
            // The list and the line objects are stored as references, so later changes made
            // through the caller's references also show up here.
            SelectedNoteList = selectedNoteList;
            PitchLineParam = pitchLineParam;
            VolumeLineParam = volumeLineParam;
            BreathLineParam = breathLineParam;
            GenderLineParam = genderLineParam;
            PowerLineParam = powerLineParam;
        }
    }
}
