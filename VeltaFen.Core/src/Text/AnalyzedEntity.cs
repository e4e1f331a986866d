namespace VeltaFen.Core.Text {
    /// <summary>
    /// A span of the analyzed text, from StartLoc to EndLoc.
    /// </summary>
    public abstract class AnalyzedEntity {
        protected AnalyzedEntity(int startLoc, int endLoc) {
            StartLoc = startLoc;
            EndLoc = endLoc;
        }

        public int StartLoc { get; }

        public int EndLoc { get; }
    }
}
