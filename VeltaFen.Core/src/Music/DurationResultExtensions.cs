/*
 * Flattens a DurationResult into per-phone start times and one pitch curve. ToPhoneDuration walks
 * DurationItemList in order. It emits one "sil" entry for an item without a root word, and
 * otherwise one entry per phone of the word's syllable. ToF0Sequence joins every item's F0List in
 * that same item order.
 */
using VeltaFen.Core.Music.Schema;
using VeltaFen.Core.Text;
using System.Linq;

namespace VeltaFen.Core.Music
{
    public static class DurationResultExtensions
    {
        /// <summary>
        /// 나누어진 음소 리스트와 각 음소 별로 Duration 정보를 PhoneDuration로 변환합니다.
        /// </summary>
        /// <param name="durationResult"></param>
        /// <returns></returns>
        public static PhoneDuration ToPhoneDuration(this DurationResult durationResult)
        {
            var result = new PhoneDuration();

            foreach(var item in durationResult.DurationItemList)
            {
                var rootWord = item.RootWordItem;
                var startTimeInSec = item.StartTimeInSec;

                // An item with no root word becomes exactly one "sil" phone that starts at the
                // item's start time.
                if( rootWord == null)
                {
                    result.PhoneDurationItemList.Add(
                        new PhoneDurationItem
                        {
                            PhoneItem = new Phone() { Data = "sil" },
                            StartTimeInSec = startTimeInSec
                        }
                    );
                }
                else
                {
                    for(int idx = 0; idx < rootWord.Syllable.PhoneSeq.Count; ++idx)
                    {
                        // Each phone after the first starts at the previous start plus
                        // DurationList[idx - 1]. Once idx reaches DurationList.Count, the previous
                        // start is repeated. For example, start 1.0, durations [0.2, 0.3] and
                        // three phones give starts 1.0, 1.2 and 1.2.
                        startTimeInSec = (idx == 0 || idx >= item.DurationList.Count) ? startTimeInSec : startTimeInSec + item.DurationList[idx - 1];
                        result.PhoneDurationItemList.Add(
                            new PhoneDurationItem
                            {
                                PhoneItem = rootWord.Syllable.PhoneSeq[idx],
                                StartTimeInSec = startTimeInSec
                            });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// F0Sequence로 변환합니다.
        /// </summary>
        /// <param name="durationResult"></param>
        /// <returns></returns>
        public static F0Sequence ToF0Sequence(this DurationResult durationResult)
        {
            var f0Seq = new F0Sequence();
            f0Seq.F0Value = new System.Collections.Generic.List<float>();
            foreach(var item in durationResult.DurationItemList)
            {
                f0Seq.F0Value.AddRange(item.F0List);
            }

            return f0Seq;
        }
    }
}
