/*
 * Internal immutable description of an inbox or outbox by id, display name and settings text. All
 * three are required, and each is rejected when null or blank.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    internal class MessageInboxOutboxPrototype
    {
        public MessageInboxOutboxPrototype(string id, string displayName, string settings)
        {
            Guard.Argument(id, nameof(id)).Against.NullOrWhiteSpace();
            Guard.Argument(displayName, nameof(displayName)).Against.NullOrWhiteSpace();
            Guard.Argument(settings, nameof(settings)).Against.NullOrWhiteSpace();

            Id = id;
            DisplayName = displayName;
            Settings = settings;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public string Settings { get; }
    }
}
