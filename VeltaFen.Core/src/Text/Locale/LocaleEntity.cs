/*
 * Analyzed text span with an optional locale string. LocalInfo has only a getter, and it stays
 * null when the two-argument constructor is used.
 */
namespace VeltaFen.Core.Text.Locale {
    public class LocaleEntity:AnalyzedEntity {
        public LocaleEntity(int startLoc, int endLoc) : base(startLoc, endLoc) {
        }

        public LocaleEntity(int startLoc, int endLoc, string localInfo) : base(startLoc, endLoc) {
            LocalInfo = localInfo;
        }

        public string LocalInfo { get; }
    }
}
