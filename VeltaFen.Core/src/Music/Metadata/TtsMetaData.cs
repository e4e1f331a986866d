/*
 * Metadata record whose list properties are filled by custom converters while Json.NET
 * deserializes it. The shown converters return null on bad input, so these properties can be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace VeltaFen.Core.Music.Metadata
{
    public class TtsMetaData
    {
        [JsonConverter(typeof(KeyValuePairListConverter))]
        public List<KeyValuePair<string, string>> Pronunciation { get; set; }
        [JsonConverter(typeof(PronunciationConfidenceScoreConverter))]
        public List<PronunciationConfidenceScoreItem> PronunciationConfidenceScore { get; set; }
        [JsonConverter(typeof(KeyValuePairListConverter))]
        public List<KeyValuePair<string, string>> Nus { get; set; }
        /// <summary>
        /// Three levels deep: a key maps to keys, each mapping to a list of string pairs.
        /// </summary>
        [JsonConverter(typeof(DurationConverter))]
        public List<KeyValuePair<string, List<KeyValuePair<string, List<KeyValuePair<string, string>>>>>> Duration { get; set; }
        /// <summary>
        /// Two levels of keys, each ending in a list of strings.
        /// </summary>
        [JsonConverter(typeof(F0Converter))]
        public List<KeyValuePair<string, List<KeyValuePair<string, List<string>>>>> F0 { get; set; }
    }
}
