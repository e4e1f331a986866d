/*
 * Read-only Json.NET converter that turns a JSON array of objects into a list of
 * PronunciationConfidenceScoreItem. Each element is re-serialized and deserialized on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VeltaFen.Core.Music.Metadata
{
    public class PronunciationConfidenceScoreConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var list = new List<PronunciationConfidenceScoreItem>();
                // A non-array token gives an empty list.
                if (reader.TokenType == JsonToken.StartArray)
                {
                    foreach (var item in JArray.Load(reader))
                    {

                        // A non-object element makes the cast throw, which ends in null.
                        var pair = JsonConvert.DeserializeObject<PronunciationConfidenceScoreItem>(((JObject) item).ToString());

                        list.Add(pair);
                    }
                }

                return list;
            }
            catch (Exception)
            {
                // Any failure returns null, so the property may be null after deserialization.
                return null;
            }

        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(IList).IsAssignableFrom(objectType);
        }
    }
}
