namespace VeltaFen.Core.Text {
    /// <summary>
    /// One phone of a syllable, named by Data (for example "zh" or "ang_").
    /// </summary>
    public class Phone {
        public string Data { get; set; }
    }
}
