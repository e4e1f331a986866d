using System.Collections.Generic;
using VeltaFen.Core.Text;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// Phones in time order, each with its start time.
    /// </summary>
    public class PhoneDuration
    {
        public List<PhoneDurationItem> PhoneDurationItemList { get; set; } = new List<PhoneDurationItem>();
    }

    public class PhoneDurationItem
    {
        public Phone PhoneItem { get; set; }

        public float StartTimeInSec { get; set; }
    }
}
