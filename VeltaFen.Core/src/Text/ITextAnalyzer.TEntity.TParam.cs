/*
 * Generic text analysis contract that takes an extra parameter and returns AnalyzedEntity-derived
 * results.
 */
namespace VeltaFen.Core.Text
{
    public interface ITextAnalyzer<TEntity,TParam> where TEntity : AnalyzedEntity
    {
        AnalyzeResult<TEntity> AnalyzeText(string text,TParam param);
    }

   
}
