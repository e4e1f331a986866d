namespace SingingTool.Model.Sample
{
    /// <summary>
    /// One guidance step of a sample. Positions are "bar:beat:index" with a one-based beat.
    /// </summary>
    public class SampleSkill
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public string HighlightStart { get; set; }

        public string HighlightEnd { get; set; }

        /// <summary>
        /// The key kept in the middle of the piano roll, e.g. "C4".
        /// </summary>
        public string CenterKeySymbol { get; set; }

        public string PlayStart { get; set; }

        public string PlayEnd { get; set; }

        public int ZoomLevel { get; set; }
    }
}
