/*
 * Generic text analysis contract returning an AnalyzeResult of AnalyzedEntity-derived entities.
 */
namespace VeltaFen.Core.Text
{
    public interface ITextAnalyzer<TEntity> where TEntity : AnalyzedEntity
    {
        AnalyzeResult<TEntity> AnalyzeText(string text);
    }

    
}
