/*
 * Reads, but never writes, a JSON array whose elements are objects mapping keys to arrays of
 * objects, which in turn map keys to arrays of string dictionaries, and flattens it into nested
 * key/value lists. ReadJson walks the levels in order, keeping outer and middle keys in document
 * order and concatenating every string pair found under one middle key. CanWrite being false keeps
 * Json.NET from calling WriteJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;


namespace VeltaFen.Core.Music.Metadata
{
    public class DurationConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Example: [{"a":[{"t":[{"x":"1"},{"y":"2"}]}]}] gives [("a", [("t",
        /// [("x","1"),("y","2")])])]. Any other starting token yields an empty list, and any
        /// exception while walking yields null, never a partial result.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                List<KeyValuePair<string, List<KeyValuePair<string, List<KeyValuePair<string, string>>>>>> responses = new List<KeyValuePair<string, List<KeyValuePair<string, List<KeyValuePair<string, string>>>>>>();

                if (reader.TokenType == JsonToken.StartArray)
                {
                    // Response: response
                    foreach (JToken item in JArray.Load(reader))
                    {
                        // Response: response[...]
                        foreach (KeyValuePair<string, JToken> utter in (JObject)item)
                        {
                            var responseList = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();
                            foreach (JToken tenant_val in utter.Value)
                            {
                                // Response: response[...][...]
                                foreach (KeyValuePair<string, JToken> tenant in (JObject)tenant_val)
                                {
                                    List<KeyValuePair<string, string>> tenantList = new List<KeyValuePair<string, string>>();
                                    foreach (JToken song in tenant.Value)
                                    {
                                        // Each song object goes back through text into a
                                        // Dictionary<string,string> and its pairs are appended, so
                                        // keys repeated across the songs of one middle key are all
                                        // kept.
                                        List<KeyValuePair<string, string>> pairs = JsonConvert.DeserializeObject<Dictionary<string, string>>(song.ToString()).ToList<KeyValuePair<string, string>>();
                                        foreach (KeyValuePair<string, string> item_2 in pairs)
                                        {
                                            tenantList.Add(item_2);
                                        }
                                    }
                                    responseList.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(tenant.Key, tenantList));
                                }
                            }
                            responses.Add(new KeyValuePair<string, List<KeyValuePair<string, List<KeyValuePair<string, string>>>>>(utter.Key, responseList));
                        }
                    }
                }
                return responses;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts any type implementing IList, so the shape returned does not depend on the
            // declared target type.
            return typeof(System.Collections.IList).IsAssignableFrom(objectType);
        }
    }
}
