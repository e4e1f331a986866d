namespace VeltaFen.Core.Text {
    /// <summary>
    /// One sentence of the result of ITextAnalyzer.GetPronunciation.
    /// </summary>
    public class Sentence {
    }
}
