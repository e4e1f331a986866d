using System.Collections.Generic;

namespace VeltaFen.Core.Text {
    /// <summary>
    /// The phones of one syllable in the order they are sung.
    /// </summary>
    public class Syllable {
        public List<Phone> PhoneSeq { get; } = new List<Phone>();
    }
}
