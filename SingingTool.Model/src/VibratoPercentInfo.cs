using System;

namespace SingingTool.Model
{
    /// <summary>
    /// Where a note's vibrato starts and ends, as fractions of the note's length.
    /// </summary>
    [Serializable]
    public class VibratoPercentInfo
    {
        public float StartPercent { get; set; }

        public float EndPercent { get; set; }
    }
}
