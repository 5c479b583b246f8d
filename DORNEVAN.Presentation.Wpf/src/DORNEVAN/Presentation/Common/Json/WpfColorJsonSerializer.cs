/*
 * Converts a nullable WPF Color to and from a JSON object with numeric A, R, G and B properties,
 * and represents no color as JSON null. Reading is lenient: missing channels and values that do
 * not fit a byte stay 0, and unknown properties are skipped.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace DORNEVAN.Presentation.Common.Json
{
    public class WpfColorJsonSerializer : JsonConverter<Color?>
    {
        public override Color? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null gives a null Color; otherwise the reader is expected to be on the
            // object's StartObject.
            if (reader.TokenType is JsonTokenType.Null)
            {
                return default;
            }

            byte a = 0,
                 r = 0,
                 g = 0,
                 b = 0;

            do
            {
                // If the input ends before EndObject, the result is null rather than a partial
                // color.
                if (reader.Read() == false)
                {
                    return default;
                }

                if (reader.TokenType is JsonTokenType.PropertyName)
                {
                    var propertyName = reader.GetString();

                    if (reader.Read() == false)
                    {
                        throw new InvalidOperationException($"Invalid token after property: {propertyName}");
                    }

                    // Values that are not numbers, or are outside 0–255 (for example 300), are
                    // ignored, and that channel keeps 0.
                    if (reader.TokenType is JsonTokenType.Number && reader.TryGetByte(out var value))
                    {
                        if (propertyName == "A")
                        {
                            a = value;
                        }
                        if (propertyName == "R")
                        {
                            r = value;
                        }
                        if (propertyName == "G")
                        {
                            g = value;
                        }
                        if (propertyName == "B")
                        {
                            b = value;
                        }
                    }
                }
            }
            while (reader.TokenType is not JsonTokenType.EndObject);

            // Example: {"R":10,"G":20} gives A=0, R=10, G=20, B=0, which is a fully transparent
            // color.
            return Color.FromArgb(a, r, g, b);
        }

        public override void Write(Utf8JsonWriter writer, Color? value, JsonSerializerOptions options)
        {
            if (value.HasValue == false)
            {
                writer.WriteNullValue();
                return;
            }

            var color = value.Value;
            writer.WriteStartObject();
            // The property names written here are the same ones Read looks for, so a written color
            // reads back unchanged.
            writer.WriteNumber("A", color.A);
            writer.WriteNumber("R", color.R);
            writer.WriteNumber("G", color.G);
            writer.WriteNumber("B", color.B);
            writer.WriteEndObject();
        }
    }
}
