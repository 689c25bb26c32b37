/*
 * Converts text to a MessageChannel in two ways. Parse ignores case and throws ArgumentException
 * on an unknown name. TryParse is case-sensitive and falls back to Email, returning false.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public static class MessageChannelConverter
    {
        public static MessageChannel Parse(string messageChannelString)
        {
            Guard.Argument(messageChannelString, nameof(messageChannelString)).Against.NullOrWhiteSpace();

            if (!Enum.TryParse(messageChannelString, true, out MessageChannel result))
            {
                throw new ArgumentException($"Invalid channel '{messageChannelString}'.");
            }

            return result;
        }

        public static bool TryParse(string? messageChannelString, out MessageChannel channel)
        {
            if (!string.IsNullOrEmpty(messageChannelString) &&
                Enum.TryParse<MessageChannel>(messageChannelString, out channel))
            {
                return true;
            }

            // A null or empty string also yields Email, so callers must check the return value
            // rather than the channel.
            channel = MessageChannel.Email;
            return false;
        }
    }
}
