/*
 * Read-only Json.NET converter that turns a JSON array of single-property objects into a flat list
 * of string key-value pairs. For example, [{"a":"1"},{"b":"2"}] yields (a,1),(b,2).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VeltaFen.Core.Music.Metadata
{
    public class KeyValuePairListConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var list = new List<KeyValuePair<string, string>>();
                // Any token other than an array start gives an empty list.
                if (reader.TokenType == JsonToken.StartArray)
                {
                    foreach (var item in JArray.Load(reader))
                    {
                        var obj = (JObject) item;
                        var pair = JsonConvert.DeserializeObject<Dictionary<string, string>>(obj.ToString());
                        // An object with two or more properties throws; an empty object adds
                        // nothing.
                        if (pair.Count > 1)
                        {
                            throw new Exception("object item is not a key value pair: " + obj);
                        }

                        foreach (var kvp in pair)
                        {
                            list.Add(kvp);
                        }
                    }
                }

                return list;
            }
            catch (Exception)
            {
                // Every failure, including a non-object item or a bad cast, yields null instead of
                // an exception.
                return null;
            }

        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Claims every IList type, so it must be attached per property rather than registered
            // globally.
            return typeof(IList).IsAssignableFrom(objectType);
        }
    }
}
