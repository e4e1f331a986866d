/*
 * Turns a LineParam curve into a single JSON string and back. Both directions go through
 * LineParamBase64Converter, so a curve appears in JSON as one text value rather than an object of
 * points.
 */
using System;
using Newtonsoft.Json;
using SingingTool.Model.Line;

namespace SingingTool.Model.Serialize
{
    /// <summary>
    /// Writes a curve as the base64 text of its packed points.
    /// </summary>
    public class LineParamJsonConverter : JsonConverter<LineParam>
    {
        public override void WriteJson(JsonWriter writer, LineParam value, JsonSerializer serializer)
        {
            writer.WriteValue(LineParamBase64Converter.ToBase64(value));
        }

        public override LineParam ReadJson(JsonReader reader, Type objectType, LineParam existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null curve, and any other token is read as the base64 text.
            return reader.TokenType == JsonToken.Null ? null : LineParamBase64Converter.FromBase64((string)reader.Value);
        }
    }
}
