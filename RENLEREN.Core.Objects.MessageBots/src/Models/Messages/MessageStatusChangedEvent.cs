/*
 * Event describing a message's new status together with its id, provider type, sender, recipients,
 * subject, direction, error text and attachment count. Only the id, provider type and both address
 * arguments are checked; subject and error are taken as given.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageStatusChangedEvent : EventBase
    {
        public MessageStatusChangedEvent(MessageId messageId,
            string providerType,
            MessageAddress from,
            MessageAddressCollection to,
            string subject,
            MessageDirection direction,
            MessageStatus status,
            string error,
            int totalAttachments)
        {
            Guard.Argument(messageId, nameof(messageId)).Against.Null();
            Guard.Argument(providerType, nameof(providerType)).Against.NullOrWhiteSpace();

            Guard.Argument(from, nameof(from)).Against.Null();
            Guard.Argument(to, nameof(to)).Against.Null();

            MessageId = messageId;
            ProviderType = providerType;

            From = from;
            To = to;

            Subject = subject;

            Direction = direction;
            Status = status;
            // Message passes its Error, which the Sent, Delivered and Read setters clear to null,
            // so error is null for every status those methods set.
            Error = error;

            TotalAttachments = totalAttachments;
        }

        public MessageId MessageId { get; }
        public string ProviderType { get; }

        public MessageAddress From { get; }
        public MessageAddressCollection To { get; }

        public string Subject { get; }

        public MessageDirection Direction { get; }
        public MessageStatus Status { get; }
        public string Error { get; }

        public int TotalAttachments { get; }

        public override string ToString()
        {
            // For example, a status of Sent prints as "Message Sent".
            return $"Message {Status}";
        }
    }
}
