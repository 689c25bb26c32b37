/*
 * Message aggregate for inbound and outbound messages: it holds addresses, content, attachments
 * and provider references, tracks delivery status, and queues domain events as that status
 * changes. CreateOUT and CreateIN are the factories; both generate a new Guid id and raise a
 * created event, and the inbound one also raises a status-changed event because it starts as
 * Delivered. The Set…Status methods overwrite the status, error and change time, and raise
 * status-changed only when the status actually differs. Attachments are owned: each gets its
 * Message back-reference on entry, and their identity depends on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class Message : AggregateRoot
    {
        /// <summary>
        /// AddAttachment skips an absolute URI that is already present; the constructor adds its
        /// list as given.
        /// </summary>
        private readonly List<MessageAttachment> _attachments = new List<MessageAttachment>();
        private readonly List<MessageProviderId> _referencedProviderId = new List<MessageProviderId>();

        /// <summary>
        /// Internal scratch state. SetInbox and SetOutbox clear its matching entry once the id is
        /// assigned.
        /// </summary>
        internal readonly MessageTemp Temp = new MessageTemp();

        public Message(MessageId id, DateTime creationTime,
            MessageDirection direction, MessageAddress sender, MessageAddressCollection recipient,
            MessageAddressCollection? cc, MessageAddressCollection? bcc, string subject, MessageBody body,
            MessageStatus status, DateTime statusChangedTime, MessageSendMode sendMode, string? error,
            string providerType, string? settings, MessageChannel channel,
            IList<MessageAttachment> attachments, MessageProviderId? providerId,
            IList<MessageProviderId?> providerReferencedId, MessageBotRequestId requestId,
            MessageOutboxId outboxId, MessageInboxId inboxId)
        {
            Guard.Argument(id, nameof(id)).Against.Null();

            Guard.Argument(sender, nameof(sender)).Against.Null();
            Guard.Argument(recipient, nameof(recipient)).Against.Null();

            Guard.Argument(subject, nameof(subject)).Against.NullOrWhiteSpace();
            Guard.Argument(body, nameof(body)).Against.Null();
            Guard.Argument(providerType, nameof(providerType)).Against.NullOrWhiteSpace();

            Guard.Argument(attachments, nameof(attachments)).Against.Null();

            Guard.Argument(direction, nameof(direction)).Against.Undefined();
            Guard.Argument(status, nameof(status)).Against.Undefined();
            Guard.Argument(sendMode, nameof(sendMode)).Against.Undefined();
            Guard.Argument(channel, nameof(channel)).Against.Undefined();

            Id = id;
            CreationTime = creationTime;
            Direction = direction;

            Sender = sender;
            Recipient = recipient;
            Cc = cc;
            Bcc = bcc;

            Subject = subject;
            Body = body;

            Status = status;
            StatusChangedTime = statusChangedTime;

            // Inbound messages never carry a send mode, and outbound ones default to Deferred. For
            // example, OUT with Undefined becomes Deferred, IN with any mode becomes Undefined,
            // and OUT with any other mode keeps that mode.
            SendMode = direction == MessageDirection.IN ? MessageSendMode.Undefined :
                sendMode == MessageSendMode.Undefined ? MessageSendMode.Deferred : sendMode;

            Error = error;
            ProviderType = providerType;
            Channel = channel;
            Settings = settings;

            ProviderId = providerId;

            // A null reference list is allowed and leaves the list empty; both CreateOUT and
            // CreateIN pass null here.
            if (!(providerReferencedId is null))
            {
                _referencedProviderId.AddRange(providerReferencedId);
            }

            RequestId = requestId;

            OutboxId = outboxId;
            InboxId = inboxId;

            // The list is copied, and then each attachment is pointed back at this message,
            // because MessageAttachment identity includes its owning Message.
            _attachments.AddRange(attachments);

            foreach (var attachment in _attachments)
            {
                attachment.Message = this;
            }
        }

        public MessageId Id { get; }
        public DateTime CreationTime { get; }

        public MessageDirection Direction { get; }

        public MessageAddress Sender { get; }
        public MessageAddressCollection Recipient { get; }
        public MessageAddressCollection? Cc { get; }
        public MessageAddressCollection? Bcc { get; }

        public string Subject { get; }
        public MessageBody Body { get; }

        public MessageStatus Status { get; private set; }
        public DateTime StatusChangedTime { get; private set; }
        public MessageSendMode SendMode { get; }

        public string? Error { get; private set; }

        public string ProviderType { get; }
        public string? Settings { get; }

        public MessageProviderId? ProviderId { get; private set; }
        public IReadOnlyCollection<MessageProviderId?> ReferencedProviderId => _referencedProviderId;

        public MessageBotRequestId RequestId { get; private set; }

        public MessageInboxId InboxId { get; private set; }
        public MessageOutboxId OutboxId { get; private set; }
        public MessageChannel Channel { get; private set; }
        public IReadOnlyCollection<MessageAttachment> Attachments => _attachments;

        /// <summary>
        /// Flattens the whole exception chain into one error text, outer message first, separated
        /// by spaces. For example, an exception "Send failed" wrapping "Timeout" yields "Send
        /// failed Timeout". The loop stops at the first null InnerException.
        /// </summary>
        public void SetErrorStatus(Exception ex, DateTime? date = default)
        {
            Guard.Argument(ex, nameof(ex)).Against.Null();

            var sb = new StringBuilder();
            sb.Append(ex.Message);

            while ((ex = ex.InnerException!) != null)
            {
                sb.Append(" ").Append(ex.Message);
            }

            SetErrorStatus(sb.ToString(), date);
        }

        /// <summary>
        /// Always records the error and raises an error event, even when the message is already in
        /// Error; status-changed is raised only on entering Error. The date defaults to local
        /// DateTime.Now. Error is assigned before AddOnError so that the event carries the new
        /// text.
        /// </summary>
        public void SetErrorStatus(string error, DateTime? date = default)
        {
            Guard.Argument(error, nameof(error)).Against.NullOrWhiteSpace();

            var isDifferent = Status != MessageStatus.Error;

            Status = MessageStatus.Error;
            Error = error;
            StatusChangedTime = date ?? DateTime.Now;

            AddOnError();

            if (isDifferent) AddOnStatusChanged();
        }

        /// <summary>
        /// Clears any previous error and overwrites ProviderId, so a call without an id resets it
        /// to null. Status-changed is raised only when moving into Sent.
        /// </summary>
        public void SetSentStatus(MessageProviderId providerId = null, DateTime? date = default)
        {
            var isDifferent = Status != MessageStatus.Sent;

            Status = MessageStatus.Sent;
            Error = null;
            StatusChangedTime = date ?? DateTime.Now;

            ProviderId = providerId;

            if (isDifferent) AddOnStatusChanged();
        }

        /// <summary>
        /// Unlike the other status setters, the change time is required here rather than defaulted
        /// to now; any error is cleared.
        /// </summary>
        public void SetDeliveredStatus(DateTime date)
        {
            var isDifferent = Status != MessageStatus.Delivered;

            Status = MessageStatus.Delivered;
            Error = null;
            StatusChangedTime = date;

            if (isDifferent) AddOnStatusChanged();
        }

        public void SetReadStatus(DateTime? date = default)
        {
            var isDifferent = Status != MessageStatus.Read;

            Status = MessageStatus.Read;
            Error = null;
            StatusChangedTime = date ?? DateTime.Now;

            if (isDifferent) AddOnStatusChanged();
        }

        /// <summary>
        /// Records the inbox id and drops the Temp.Inbox entry. A null id is rejected.
        /// </summary>
        internal void SetInbox(MessageInboxId inboxId)
        {
            Guard.Argument(inboxId, nameof(inboxId)).Against.Null();

            InboxId = inboxId;

            Temp.Inbox = null;
        }

        internal void SetOutbox(MessageOutboxId outboxId)
        {
            Guard.Argument(outboxId, nameof(outboxId)).Against.Null();

            OutboxId = outboxId;
            Temp.Outbox = null;
        }

        /// <summary>
        /// There is no null check here, so this can also clear the request id.
        /// </summary>
        internal void SetRequest(MessageBotRequestId requestId)
        {
            RequestId = requestId;
        }

        /// <summary>
        /// Ignores a file whose absolute URI is already attached, even if its name or MIME type
        /// differ. A null MIME type is rejected by the MessageAttachment constructor.
        /// </summary>
        public void AddAttachment(Uri fileUri, AttachmentFileName fileName, MimeType mimeType)
        {
            Guard.Argument(fileUri, nameof(fileUri)).Against.Null();
            Guard.Argument(fileName, nameof(fileName)).Against.Null();

            if (!_attachments.Any(a => a.FileUri.AbsoluteUri.Equals(fileUri.AbsoluteUri)))
            {
                _attachments.Add(new MessageAttachment(fileUri, fileName, mimeType) { Message = this });   
            }
        }

        /// <summary>
        /// Appends each id that is not already present, using List.Contains and therefore the ids'
        /// own equality. Repeats within the same call are collapsed as well.
        /// </summary>
        public void AddReferencedProviderIds(params MessageProviderId[] providerIds)
        {
            foreach (var providerId in providerIds)
            {
                if (!_referencedProviderId.Contains(providerId))
                {
                    _referencedProviderId.Add(providerId);   
                }
            }
        }

        private static MessageId GenerateId()
        {
            return new MessageId(Guid.NewGuid());
        }

        /// <summary>
        /// Builds an outgoing message waiting to be sent, with a new id, and raises only the created event.
        /// </summary>
        public static Message CreateOUT(MessageAddress sender,
            MessageAddressCollection recipient,
            string subject,
            MessageBody body,
            string providerType,
            string? settings,
            MessageChannel channel,
            MessageSendMode sendMode = MessageSendMode.Deferred,
            MessageBotRequestId? requestId = null,
            MessageAddressCollection? cc = null,
            MessageAddressCollection? bcc = null,
            IEnumerable<MessageAttachment>? attachments = null)
        {
            var id = GenerateId();
            var now = DateTime.Now;

            // The message starts as WaitingSend with no provider id, inbox or outbox. A null
            // attachment sequence becomes an empty list. CreationTime and StatusChangedTime come
            // from two separate DateTime.Now reads.
            var message = new Message(id, now, direction: MessageDirection.OUT,
                sender, recipient, cc, bcc,
                subject, body,
                status: MessageStatus.WaitingSend, statusChangedTime: DateTime.Now, sendMode,
                error: null,
                providerType, settings, channel,
                attachments?.ToList() ?? new List<MessageAttachment>(), providerId: null,
                providerReferencedId: null, requestId, outboxId: null, inboxId: null);

            message.AddOnCreated();

            return message;
        }

        /// <summary>
        /// Builds an inbound message that is already Delivered. StatusChangedTime is the message's
        /// own date, while CreationTime is the local time of creation. No send mode, settings,
        /// request or outbox apply.
        /// </summary>
        public static Message CreateIN(MessageAddress sender,
            MessageAddressCollection recipient, MessageAddressCollection? cc, MessageAddressCollection? bcc,
            string subject, MessageBody body, DateTime messageDate,
            string providerType, MessageChannel channel, MessageProviderId providerId, MessageInboxId inboxId,
            IEnumerable<MessageAttachment> attachments)
        {
            var id = GenerateId();
            var now = DateTime.Now;

            var message = new Message(id, now, direction: MessageDirection.IN,
                sender, recipient, cc, bcc,
                subject, body,
                status: MessageStatus.Delivered, messageDate, sendMode: MessageSendMode.Undefined,
                error: null,
                providerType, settings: null, channel,
                attachments: attachments.ToList(), providerId, providerReferencedId: null,
                requestId: null, outboxId: null, inboxId);

            // Created is raised before status-changed, so handlers see the inbound message appear
            // already in the Delivered state.
            message.AddOnCreated();
            message.AddOnStatusChanged();

            return message;
        }

        /// <summary>
        /// Identity is the id alone, so two instances with the same id are the same message
        /// whatever their status.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }

        private void AddOnCreated()
        {
            // Cc and Bcc are passed through as they are, even when null. The attachment count is
            // taken at the moment the event is raised.
            AddEvent(new MessageCreatedEvent(Id, ProviderType,
                Sender, Recipient, Cc!, Bcc!,
                Subject, Direction, Attachments.Count()));
        }

        private void AddOnStatusChanged()
        {
            AddEvent(new MessageStatusChangedEvent(Id, ProviderType,
                Sender, Recipient, Subject, Direction, Status, Error, Attachments.Count));
        }

        private void AddOnError()
        {
            // The event takes strings, so the value objects go through their implicit conversions:
            // Id becomes 32 lowercase hex digits, Sender becomes its AddressWithAlias, and
            // Recipient becomes its comma-joined Value.
            AddEvent(new MessageErrorEvent(Id, ProviderType,
                Sender, Recipient, Subject, Attachments.Count, Error!));
        }
    }
}
