/*
 * Builds a plain-text outgoing email message for a given outbox. The sender is parsed from the
 * User value of the outbox's stored outgoing settings. The deferred flag, fixed at construction,
 * chooses deferred or immediate sending.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.Shared.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    internal class EmailMessageFactory : ITextMessageFactory
    {
        private readonly IJsonSerializer serializer;
        private readonly bool deferred;

        public EmailMessageFactory(IJsonSerializer serializer, bool deferred)
        {
            this.serializer = serializer ?? throw new System.ArgumentNullException(nameof(serializer));
            this.deferred = deferred;
        }

        public Message Create(MessageOutbox outbox, MessageAddressCollection recipient, string subject, string messageText)
        {
            Guard.Argument(outbox, nameof(outbox)).Against.Null();
            Guard.Argument(recipient, nameof(recipient)).Against.Null();
            Guard.Argument(subject, nameof(subject)).Against.NullOrWhiteSpace();
            Guard.Argument(messageText, nameof(messageText)).Against.NullOrWhiteSpace();

            // The outbox settings are deserialized only to read the sender; the message itself
            // carries no settings, cc, bcc or attachments.
            var config = this.serializer.Deserialize<EmailOutgoingSettings>(outbox.Settings);

            var msg = Message.CreateOUT(
                sender: MessageAddress.Parse(config.User),
                recipient: recipient,
                subject: subject,
                body: MessageBody.FromText(messageText),
                providerType: EmailProviderConstants.ProviderName,
                settings: null,
                channel: MessageChannel.Email,
                sendMode: this.deferred ? MessageSendMode.Deferred : MessageSendMode.Immediate,
                cc: null,
                bcc: null,
                attachments: null);
            // The message is bound to the passed outbox by its ID after creation.
            msg.SetOutbox(outbox.Id);

            return msg;
        }
    }
}
