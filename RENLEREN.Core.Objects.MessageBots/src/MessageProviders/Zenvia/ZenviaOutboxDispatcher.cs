/*
 * Sends the outgoing messages of one outbox through the Zenvia API and records the outcome. Both
 * entry points lead to DispatchMessagesAsync. The outbox overload picks the outbox's deferred
 * messages that are waiting to be sent; the message overload loads that message's outbox first.
 * Sending deserializes the outbox settings, takes an API client from the factory, sends each
 * eligible message and marks it sent or failed, then releases the client and sets or clears the
 * outbox error. All status changes go through Update calls on repositories of the shared unit of
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    public class ZenviaOutboxDispatcher : IMessageOutboxDispatcher
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IZenAPIClientFactory clientFactory;
        private readonly IJsonSerializer serializer;

        public ZenviaOutboxDispatcher(IObjectsUnitOfWork unitOfWork, IZenAPIClientFactory clientFactory, IJsonSerializer serializer)
        {
            this.unitOfWork = unitOfWork;
            this.clientFactory = clientFactory;
            this.serializer = serializer;
        }

        public async Task DispatchAsync(MessageOutbox outbox, CancellationToken cancellationToken)
        {
            Guard.Argument(outbox, nameof(outbox)).Against.Null();

            var repo = unitOfWork.MessageBot().MessageRepository;
            // Only Deferred messages are taken here; when none are waiting, the method returns
            // without touching the outbox's error state.
            var messages = (await repo.ListAsync(MessageStatusFilter.WaitingSend, outboxId: outbox.Id))
                .Where(msg => msg.SendMode is MessageSendMode.Deferred);
            if (!messages.Any())
                return;

            await DispatchMessagesAsync(outbox, messages, cancellationToken);
        }

        public async Task DispatchAsync(Message message, CancellationToken cancellationToken)
        {
            Guard.Argument(message, nameof(message)).Against.Null();

            var outbox = unitOfWork.GetRepository<IMessageOutboxRepository>().Get(message.OutboxId);
            if (outbox is null)
                throw MessageOutboxNotFoundException.Create(message.OutboxId);

            await DispatchMessagesAsync(outbox, new[] { message }, cancellationToken);
        }

        private async Task DispatchMessagesAsync(MessageOutbox outbox, IEnumerable<Message> messages, CancellationToken cancellationToken)
        {
            var outboxSettings = serializer.Deserialize<ZenviaProviderSettings>(outbox.Settings);

            var client = clientFactory.Create(outboxSettings);

            Exception error = null;
            foreach (var message in messages)
            {
                // Messages that belong to another outbox or flow inward are skipped and left
                // unchanged.
                if (message.OutboxId.Equals(outbox.Id) && message.Direction == MessageDirection.OUT)
                {
                    // The error is reset for each message, so only the last message sent decides
                    // the outbox status: if the first fails and the second succeeds, the outbox
                    // error is cleared.
                    error = null;
                    try
                    {
                        ZenviaMessageResult result;
                        // A body already in Zenvia's own MIME type is passed to the client as its
                        // raw value; any other body is converted into a generic MessageInfo.
                        if ((string)message.Body.MimeType == ZenviaProviderConstants.MessageMimeType)
                        {
                            // CancellationToken.None keeps a send that has started from being
                            // aborted; cancellation is only honoured between messages below.
                            result = await client.SendAsync(message.Body.Value, CancellationToken.None);
                        }
                        else
                        {
                            result = await client.SendAsync(CreateMessageInfo(message), CancellationToken.None);
                        }
                        message.SetSentStatus(new MessageProviderId(result.Id));
                    }
                    catch (Exception ex)
                    {
                        // A failure is stored on the message rather than rethrown, so the
                        // remaining messages are still attempted.
                        message.SetErrorStatus(ex);
                        error = ex;
                    }
                    unitOfWork.GetRepository<IMessageRepository>().Update(message);

                    if (cancellationToken.IsCancellationRequested)
                        break;
                }
            }

            clientFactory.Release(client);

            if (error != null)
            {
                outbox.SetError(error);
            }
            else
            {
                outbox.ClearError();
                outbox.Update();
            }

            unitOfWork.GetRepository<IMessageOutboxRepository>().Update(outbox);
        }

        private MessageInfo CreateMessageInfo(Message message)
        {
            // Copies the sender, subject, body with its MIME type, every recipient, every
            // attachment and the message settings into the builder.
            var builder = new MessageInfoBuilder()
                                .SetSender(message.Sender.Address, message.Sender.Alias)
                                .SetSubject(message.Subject)
                                .SetBody(message.Body.Value, message.Body.MimeType);

            foreach (var recipient in message.Recipient.Addresses)
                builder.AddRecipient(recipient.Address, recipient.Alias);
            foreach (var attachment in message.Attachments)
                builder.AddAttachment(attachment.FileUri, attachment.FileName, attachment.MimeType);
            builder.Settings = message.Settings;

            return builder.Build();
        }
    }
}
