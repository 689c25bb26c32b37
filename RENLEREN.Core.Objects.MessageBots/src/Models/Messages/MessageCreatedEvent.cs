/*
 * Snapshot event carrying a new message's id, provider type, addresses, subject, direction and
 * attachment count. Message.AddOnCreated builds it from the aggregate's current values. The
 * constructor checks nothing, so Cc and Bcc may arrive null.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageCreatedEvent : EventBase
    {
        public MessageCreatedEvent(MessageId messageId,
            string providerType,
            MessageAddress sender,
            MessageAddressCollection to,
            MessageAddressCollection cc,
            MessageAddressCollection bcc,
            string subject,
            MessageDirection direction,
            int totalAttachments)
        {
            MessageId = messageId;
            ProviderType = providerType;

            // The sender and to arguments are exposed as From and To.
            From = sender;
            To = to;
            Cc = cc;
            Bcc = bcc;

            Subject = subject;
            Direction = direction;

            // The count is taken when the event is raised, so attachments added later are not
            // reflected.
            TotalAttachments = totalAttachments;
        }

        public MessageId MessageId { get; }
        public string ProviderType { get; }

        public MessageAddress From { get; }
        public MessageAddressCollection To { get; }
        public MessageAddressCollection Cc { get; }
        public MessageAddressCollection Bcc { get; }

        public string Subject { get; }
        public MessageDirection Direction { get; }
        public int TotalAttachments { get; }
    }
}
