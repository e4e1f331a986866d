/*
 * Encodes a phone alignment and an optional F0 contour into a binary prosody template.
 * GenerateProsodyTemplate writes, in this order: the language tag as UTF-16 bytes, a one-byte
 * flag, the F0 block when F0 values are given, then the phone block. Phone ids come from a phone
 * set that the injected getter resolves per language, optionally memoized in a concurrent cache.
 * The parameterless constructor uses the embedded resource tables and no cache.
 */
using VeltaFen.Core.Music;
using VeltaFen.Core.Music.Schema;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Speech.Synthesis.Singing
{
    public delegate IDictionary<string, short> PhoneSetGetter(string language);

    internal class ProsodyTemplateEncoder
    {
        private readonly bool useCache;
        private readonly PhoneSetGetter phoneSetGetter;

        /// <summary>
        /// The cache is keyed by the language string exactly as passed and is consulted only when
        /// useCache is true; a null phone set is cached like any other result.
        /// </summary>
        private readonly ConcurrentDictionary<string, IDictionary<string, short>> phoneSetCache = new ConcurrentDictionary<string, IDictionary<string, short>>();

        public ProsodyTemplateEncoder(PhoneSetGetter phoneSetGetter, bool useCache = false)
        {
            this.useCache = useCache;
            this.phoneSetGetter = phoneSetGetter;
        }

        public ProsodyTemplateEncoder()
            : this(PhoneSetManager.GetPhoneSet, false)
        { }

        private IDictionary<string, short> GetPhoneSetInternal(string language)
        {
            if (this.useCache)
            {
                // Under contention, GetOrAdd may call the getter more than once for one language,
                // but only one result is kept.
                return this.phoneSetCache.GetOrAdd(language, lang => this.phoneSetGetter.Invoke(lang));
            }

            return this.phoneSetGetter.Invoke(language);
        }

        public byte[] GenerateProsodyTemplate(PhoneDuration alignmentList, string language, List<float> f0s = null)
        {
            byte[] byteData;
            using (MemoryStream tmplMemoryStream = new MemoryStream())
            {
                using (BinaryWriter tmplWriter = new BinaryWriter(tmplMemoryStream, Encoding.Unicode))
                {
                    // Writing a byte array adds no length prefix, so a reader must already know
                    // the tag length; "zh-cn" gives 10 bytes.
                    tmplWriter.Write(Encoding.Unicode.GetBytes(language));

                    if (f0s != null && f0s.Count > 0)
                    {
                        tmplWriter.Write(true);
                        this.WriteF0ToTmpl(f0s, tmplWriter);
                    }
                    else
                    {
                        tmplWriter.Write(false);
                    }

                    this.WritePhoneDataToTemplateFile(alignmentList, tmplWriter, language);
                }

                // ToArray runs after the writer has been disposed, which flushes it;
                // MemoryStream.ToArray still works on a closed stream.
                byteData = tmplMemoryStream.ToArray();
            }

            return byteData;
        }

        private void WritePhoneDataToTemplateFile(
            PhoneDuration alignmentList, BinaryWriter templateWriter, string language)
        {
            List<short> phonemeIds = new List<short>();
            List<uint> ticks = new List<uint>();
            var phoneSet = this.GetPhoneSetInternal(language);

            uint timestamp = 0;
            foreach (var item in alignmentList.PhoneDurationItemList)
            {
                // Start times are scaled by MusicUtility.Interval, rounded to the nearest integer
                // and stored as unsigned ticks.
                timestamp = (uint)System.Math.Round(item.StartTimeInSec * MusicUtility.Interval);
                string phone = item.PhoneItem.Data.ToLowerInvariant();
                // "sp" is treated as silence and looked up as "sil".
                if (phone == "sp")
                {
                    phone = "sil";
                }

                // Phones missing from the phone set are dropped together with their tick, so the
                // id list and the tick list stay the same length.
                if (phoneSet.TryGetValue(phone, out var val))
                {
                    phonemeIds.Add(val);
                    ticks.Add(timestamp);
                }
            }

            // The count written is that of the phones found in the phone set, which are the only
            // ones written below.
            uint size = (uint)phonemeIds.Count;
            templateWriter.Write(size);

            // The ids and ticks are written as two parallel arrays, all ids first and then all
            // ticks. For 3 phones the block is 4 + 3×2 + 3×4 + 4 = 26 bytes.
            foreach (var phoneId in phonemeIds)
            {
                templateWriter.Write(phoneId);
            }

            foreach (var tick in ticks)
            {
                templateWriter.Write(tick);
            }

            uint paddingSize = 0;
            // A zero uint closes the phone block.
            templateWriter.Write(paddingSize);
        }

        void WriteF0ToTmpl(List<float> appendF0s, BinaryWriter templateWriter)
        {
            // The block holds a uint count followed by one float per value. A non-zero F0 is
            // stored as its natural log, so 220 becomes about 5.394. Zero is written unchanged,
            // since its log would be negative infinity.
            uint f0Size = (uint)appendF0s.Count;
            templateWriter.Write(f0Size);
            foreach (var f0 in appendF0s)
            {
                if (f0 != 0.0)
                {
                    templateWriter.Write((float)System.Math.Log(f0));
                }
                else
                {
                    templateWriter.Write(f0);
                }
            }
        }
    }
}
