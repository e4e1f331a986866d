namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// Header of a score template clip: the silence cut before it and how many syllables at each
    /// end only give context (margins) and are repeated from the neighbouring clip.
    /// </summary>
    public class Header
    {
        public float RemovedSilenceTimeInSec { get; set; }

        public int LeftMarginSylNum { get; set; }

        public int RightMarginSylNum { get; set; }
    }
}
