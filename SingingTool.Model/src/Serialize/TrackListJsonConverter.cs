using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SingingTool.Model.Serialize
{
    /// <summary>
    /// Writes the track list as a JSON array in which each track carries its kind under "Type"
    /// (SingingTrack or InstrumentTrack), so that it can be read back as the same class.
    /// </summary>
    public class TrackListJsonConverter : JsonConverter<IList<ITrack>>
    {
        private const string TypeKey = "Type";

        public override void WriteJson(JsonWriter writer, IList<ITrack> value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (var track in value)
            {
                var item = JObject.FromObject(track, serializer);
                item.AddFirst(new JProperty(TypeKey, track.GetType().Name));
                item.WriteTo(writer);
            }
            writer.WriteEndArray();
        }

        public override IList<ITrack> ReadJson(JsonReader reader, Type objectType, IList<ITrack> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var tracks = new List<ITrack>();
            foreach (JObject item in JArray.Load(reader))
            {
                ITrack track = (string)item[TypeKey] == nameof(InstrumentTrack) ? new InstrumentTrack() : new SingingTrack();
                serializer.Populate(item.CreateReader(), track);
                tracks.Add(track);
            }
            return tracks;
        }
    }
}
