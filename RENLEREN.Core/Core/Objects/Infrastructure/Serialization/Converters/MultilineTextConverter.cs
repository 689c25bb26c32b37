using System.Globalization;
using Newtonsoft.Json;

namespace RENLEREN.Core.Objects.Infrastructure.Serialization.Converters
{
    /// <summary>
    /// Lets multi-line text be written as an array of lines: reads a string, or an array of lines
    /// joined with "\n"; writes a text with line breaks as an array of its lines and a one-line
    /// text as a plain string.
    /// </summary>
    public class MultilineTextConverter : JsonConverter
    {
        private const string IsoDateFormat = "yyyy-MM-ddTHH:mm:ss.FFFFFFFK";
        private static readonly string[] LineBreaks = { "\r\n", "\r", "\n" };

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartArray)
                return ReadScalar(reader);

            var lines = new List<string>();

            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                lines.Add(ReadScalar(reader) ?? string.Empty);

            return string.Join("\n", lines);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var text = (string)value;

            if (text is null)
            {
                writer.WriteNull();
                return;
            }

            string[] lines = text.Split(LineBreaks, StringSplitOptions.None);

            if (lines.Length == 1)
            {
                writer.WriteValue(text);
                return;
            }

            writer.WriteStartArray();

            foreach (string line in lines)
                writer.WriteValue(line);

            writer.WriteEndArray();
        }

        private static string ReadScalar(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return null;

                case JsonToken.String:
                    return (string)reader.Value;

                case JsonToken.Date:
                    // With a converter the reader has already turned an ISO date string into a
                    // date, so it is written back in the ISO form.
                    return reader.Value is DateTimeOffset offset
                        ? offset.ToString(IsoDateFormat, CultureInfo.InvariantCulture)
                        : ((DateTime)reader.Value).ToString(IsoDateFormat, CultureInfo.InvariantCulture);

                case JsonToken.Boolean:
                    return (bool)reader.Value ? "true" : "false";

                case JsonToken.Integer:
                case JsonToken.Float:
                    return Convert.ToString(reader.Value, CultureInfo.InvariantCulture);

                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading text.");
            }
        }
    }
}
