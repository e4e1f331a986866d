/*
 * Reads, but never writes, a JSON array of objects whose properties hold arrays of objects mapping
 * names to string lists, and turns each array element into one key paired with all its name/list
 * entries. Unlike DurationConverter, the middle keys are not kept as groups: entries from every
 * property of an element are merged into one list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;


namespace VeltaFen.Core.Music.Metadata
{
    public class F0Converter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                List<KeyValuePair<string, List<KeyValuePair<string, List<string>>>>> responses = new List<KeyValuePair<string, List<KeyValuePair<string, List<string>>>>>();

                if (reader.TokenType == JsonToken.StartArray)
                {
                    // Response: response
                    foreach (JToken item in JArray.Load(reader))
                    {
                        // Response: response[...]
                        JObject utter = (JObject)item;

                        List<KeyValuePair<string, List<string>>> responseList = new List<KeyValuePair<string, List<string>>>();

                        // Only the last property's key survives: {"a":[...],"b":[...]} is stored
                        // under "b" with entries from both, and an empty object gives an empty key
                        // with an empty list.
                        string key = string.Empty;
                        foreach (KeyValuePair<string, JToken> tenant in utter)
                        {
                            key = tenant.Key;
                            foreach (JToken song in tenant.Value)
                            {
                                // Each song object is round-tripped through text into
                                // Dictionary<string, List<string>>, so [{"f0":["1","2"]}] adds
                                // ("f0", ["1","2"]); a value that cannot become a string list
                                // throws, and the catch returns null for the whole input.
                                List<KeyValuePair<string, List<string>>> f0Values = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(song.ToString()).ToList<KeyValuePair<string, List<string>>>();
                                foreach (KeyValuePair<string,List<string>> item_2 in f0Values)
                                {
                                    responseList.Add(item_2);
                                }
                            }
                        }

                        responses.Add(new KeyValuePair<string, List<KeyValuePair<string, List<string>>>>(key, responseList));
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
            return typeof(System.Collections.IList).IsAssignableFrom(objectType);
        }
    }
}
