// Stand-in for the Speech.Synthesis.Core library (not served): the SSML contracts that
// Speech.Synthesis.Singing implements.
namespace Speech.Synthesis.Core
{
    /// <summary>
    /// Turns plain text and synthesis parameters into SSML.
    /// </summary>
    public interface ISsmlConverter<TParam>
    {
        string Convert(string rawText, TParam param);
    }

    /// <summary>
    /// Rewrites SSML into the form the synthesizer reads, handing out what it took from it.
    /// </summary>
    public interface ISsmlNormalizer<TDump>
    {
        string Normalize(string ssml, out TDump dump);
    }
}
