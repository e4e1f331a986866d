namespace VeltaFen.Core.Text.WordBreak {
    /// <summary>
    /// 음절을 기준으로 하는 km의 의미 단위 (Unit)
    /// </summary>
    public class WordUnitEntity : AnalyzedEntity {

        /// <summary>
        /// The constructor sets only the bounds. WordUnit stays null until it is assigned.
        /// </summary>
        public WordUnitEntity(int startLoc, int endLoc) : base(startLoc, endLoc) {
        }

        /// <summary>
        /// 음절 단위의 형태소 Seq 
        /// </summary>
        public string WordUnit;
    }
}
