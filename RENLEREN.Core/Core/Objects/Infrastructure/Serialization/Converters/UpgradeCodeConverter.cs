/*
 * Converts between JSON strings and UpgradeCode values for Newtonsoft.Json. CanConvert claims both
 * the struct and its nullable form. ReadJson builds an UpgradeCode from any string that is not
 * blank, and WriteJson writes the Code string back.
 */
using Newtonsoft.Json;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.Infrastructure.Serialization.Converters
{
    /// <summary>
    /// Writes an UpgradeCode (or UpgradeCode?) as its code string and reads it back; null and an
    /// empty string read as null (or the default UpgradeCode).
    /// </summary>
    public class UpgradeCodeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(UpgradeCode) || objectType == typeof(UpgradeCode?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(UpgradeCode) ? default(UpgradeCode) : null;

            if (reader.TokenType != JsonToken.String)
                throw new JsonSerializationException($"Unexpected token {reader.TokenType} when reading an upgrade code.");

            string code = (string)reader.Value;

            // A string of only whitespace, such as "  ", reads like a null token too. Any other
            // string goes to the UpgradeCode constructor unchanged.
            if (string.IsNullOrWhiteSpace(code))
                return objectType == typeof(UpgradeCode) ? default(UpgradeCode) : null;

            return new UpgradeCode(code);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A default UpgradeCode whose Code is null is written as JSON null, so it reads back
            // as default again.
            if (value is UpgradeCode upgradeCode && upgradeCode.Code is not null)
                writer.WriteValue(upgradeCode.Code);
            else
                writer.WriteNull();
        }
    }
}
