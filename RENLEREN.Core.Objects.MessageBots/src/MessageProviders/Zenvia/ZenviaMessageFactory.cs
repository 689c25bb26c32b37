/*
 * Builds an outgoing text message for the Zenvia provider from an existing outbox. Create reads
 * the sender and channel from the outbox's serialized ZenviaProviderSettings, uses the caller's
 * recipients, subject and plain text, and links the message to that outbox by id. The deferred
 * flag, fixed when the factory is built, picks deferred or immediate sending for every message it
 * creates.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.Shared.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    internal class ZenviaMessageFactory : ITextMessageFactory
    {
        private readonly IJsonSerializer serializer;
        private readonly bool deferred;

        public ZenviaMessageFactory(IJsonSerializer serializer, bool deferred)
        {
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.deferred = deferred;
        }

        public Models.Messages.Message Create(
            MessageOutbox outbox,
            MessageAddressCollection recipient,
            string subject,
            string messageText)
        {
            Guard.Argument(outbox, nameof(outbox)).Against.Null();
            Guard.Argument(recipient, nameof(recipient)).Against.Null();
            Guard.Argument(subject, nameof(subject)).Against.NullOrWhiteSpace();
            Guard.Argument(messageText, nameof(messageText)).Against.NullOrWhiteSpace();

            // Sender must parse as a message address and Channel must be a known channel name, or
            // message creation fails.
            var settings = this.serializer.Deserialize<ZenviaProviderSettings>(outbox.Settings);

            var result = Models.Messages.Message.CreateOUT(
                MessageAddress.Parse(settings.Sender),
                recipient,
                subject,
                MessageBody.FromText(messageText),
                ZenviaProviderConstants.ProviderName,
                null,
                MessageChannelConverter.Parse(settings.Channel),
                deferred ? MessageSendMode.Deferred : MessageSendMode.Immediate,
                null,
                null,
                null,
                null);

            result.SetOutbox(outbox.Id);

            return result;
        }
    }
}
