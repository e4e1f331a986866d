using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SingingTool.Library;

namespace SingingTool.Model.Serialize
{
    /// <summary>
    /// Writes the list as a JSON array of its items and reads it back in sorted order.
    /// </summary>
    public class SerialOverlapableItemListJsonConverter<T> : JsonConverter<SerialOverlapableItemList<T>> where T : class, IOverlapable, IComparable
    {
        public override void WriteJson(JsonWriter writer, SerialOverlapableItemList<T> value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, new List<T>(value));
        }

        public override SerialOverlapableItemList<T> ReadJson(JsonReader reader, Type objectType, SerialOverlapableItemList<T> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var list = new SerialOverlapableItemList<T>();
            list.InsertListItemsInOrder(serializer.Deserialize<List<T>>(reader));
            return list;
        }
    }
}
