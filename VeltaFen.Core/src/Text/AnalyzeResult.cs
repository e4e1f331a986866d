namespace VeltaFen.Core.Text {
    /// <summary>
    /// The result of ITextAnalyzer.AnalyzeText for one kind of entity.
    /// </summary>
    public class AnalyzeResult<TEntity> where TEntity : AnalyzedEntity {
    }
}
