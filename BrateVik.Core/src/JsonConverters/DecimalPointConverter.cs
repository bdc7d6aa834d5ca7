/*
 * A Json.NET converter for double and double? that reads values written as JSON numbers or as text
 * with a comma or point for the decimal separator, and writes them as plain JSON numbers or null.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace BrateVik.Core.JsonConverters
{
    /// <summary>
    /// Writes double? as an invariant number; reads numbers, and strings with "." or "," as the
    /// decimal point.
    /// </summary>
    public class DecimalPointConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(double?) || objectType == typeof(double);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
                case JsonToken.String:
                    // The comma becomes a point before an invariant parse, so " 3,5 " reads as 3.5
                    // whatever the device culture.
                    var text = ((string)reader.Value).Trim().Replace(',', '.');
                    // A blank or whitespace-only string reads as null rather than failing to
                    // parse.
                    if (text.Length == 0) return null;
                    return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            // Any other token, such as a boolean, an array or an object, ends deserialization with
            // an error.
            throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a number");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) writer.WriteNull();
            else writer.WriteValue((double)value);
        }
    }
}
