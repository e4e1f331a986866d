/*
 * One token's pronunciation, its source and its confidence score, each held as a string.
 */
namespace VeltaFen.Core.Music.Metadata
{
    public class PronunciationConfidenceScoreItem
    {
        public string Token { get; set; }
        public string Pronunciation { get; set; }
        public string PronunciationSource { get; set; }
        public string PronunciationConfidenceScore { get; set; }
    }
}
