/*
 * Maps a MessageDirection to and from its stored text: reading rejects null or blank input, then
 * accepts member names in any letter case, and writing uses the enum's own member name.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;
    using System;

    internal static class MessageDirectionConverter
    {
        public static MessageDirection FromString(string direction)
        {
            Guard
                .Argument(direction, nameof(direction))
                .Against
                .NullOrWhiteSpace();

            // Numeric text also parses, as its integer value.
            if (Enum.TryParse(direction, true, out MessageDirection result))
            {
                return result;
            }

            throw new ArgumentException("Invalid message direction '" + direction + ".", nameof(direction));
        }

        public static string ToString(MessageDirection direction)
        {
            return direction.ToString();
        }
    }
}
