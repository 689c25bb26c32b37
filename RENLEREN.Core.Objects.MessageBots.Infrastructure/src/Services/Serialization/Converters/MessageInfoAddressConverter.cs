/*
 * Stores a MessageInfoAddress as a single JSON string, parsed with MessageInfoAddress.Parse on
 * read and produced by its ToString on write.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using Newtonsoft.Json;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters
{
    public class MessageInfoAddressConverter : JsonConverter<MessageInfoAddress>
    {
        public override MessageInfoAddress ReadJson(JsonReader reader, Type objectType, MessageInfoAddress existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null reads as null; numbers and booleans are turned into text before parsing.
            if (!(reader.Value is null))
            {
                return MessageInfoAddress.Parse(reader.Value?.ToString());
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, MessageInfoAddress value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
