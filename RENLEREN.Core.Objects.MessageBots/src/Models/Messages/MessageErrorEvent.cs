/*
 * Error event whose fields are all plain strings plus an attachment count. It therefore holds the
 * text forms of the message id and the addresses rather than their value objects.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageErrorEvent : EventBase
    {
        public MessageErrorEvent(string messageId,
            string providerType,
            string from,
            string to,
            string subject,
            int totalAttachments,
            string error)
        {
            MessageId = messageId;
            ProviderType = providerType;
            From = from;
            To = to;
            Subject = subject;
            TotalAttachments = totalAttachments;
            // Message.AddOnError passes the error text it has just stored on the aggregate.
            Error = error;
        }

        public string MessageId { get; }
        public string ProviderType { get; }
        public string From { get; }
        public string To { get; }
        public string Subject { get; }
        public int TotalAttachments { get; }
        public string Error { get; }
    }
}
