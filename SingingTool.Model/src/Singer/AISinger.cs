namespace SingingTool.Model.Singer
{
    /// <summary>
    /// One singer of the singing service's catalogue: the key range it sings (outside it the editor
    /// shades the keys and marks the notes) and the colour its tracks and notes are drawn in.
    /// </summary>
    public class AISinger
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public Gender Gender { get; set; }

        /// <summary>
        /// "#RRGGBB".
        /// </summary>
        public string ThemeColorCode { get; set; }

        public int HighPitchKeyIndex { get; set; }

        public int LowPitchKeyIndex { get; set; }
    }
}
