/*
 * Analyzed text span carrying a settable syllable, which is null until assigned.
 */
namespace VeltaFen.Core.Text.Pronounciation {
    public class PronounceEntity : AnalyzedEntity {
        public PronounceEntity(int startLoc, int endLoc) : base(startLoc, endLoc) {
        }

        public Syllable Pronounce { get; set; }
    }
}
