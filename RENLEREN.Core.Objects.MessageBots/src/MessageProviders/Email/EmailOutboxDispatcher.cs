/*
 * Sends outgoing email for an outbox. One DispatchAsync sends every deferred message of the outbox
 * that is waiting to be sent; the other sends one given message after loading its outbox. Both go
 * through DispatchMessagesAsync, which builds a client from the outbox's JSON settings and sends
 * each message. It then records sent or error status on each message and afterwards on the outbox,
 * and queues the updates on the unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailOutboxDispatcher : IMessageOutboxDispatcher
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IEmailOutgoingClientFactory clientFactory;

        private readonly IJsonSerializer serializer;

        public EmailOutboxDispatcher(IObjectsUnitOfWork unitOfWork, IEmailOutgoingClientFactory clientFactory, IJsonSerializer serializer)
        {
            this.unitOfWork = unitOfWork;
            this.clientFactory = clientFactory;
            this.serializer = serializer;
        }

        public async Task DispatchAsync(MessageOutbox outbox, CancellationToken cancellationToken)
        {
            Guard.Argument(outbox, nameof(outbox)).Against.Null();

            var repository = this.unitOfWork.MessageBot().MessageRepository;

            // Only messages in WaitingSend for this outbox and with Deferred send mode are taken;
            // the other filters are left null.
            var messages = (await repository.ListAsync(
                MessageStatusFilter.WaitingSend,
                null,
                null,
                null,
                outbox.Id,
                null,
                null,
                null)
            ).Where(msg => msg.SendMode == MessageSendMode.Deferred);

            if (!messages.Any())
            {
                // Não possui nenhuma mensagem que deve ser enviada
                return;
            }

            await this.DispatchMessagesAsync(outbox, messages, cancellationToken);
        }

        public async Task DispatchAsync(Message message, CancellationToken cancellationToken)
        {
            Guard.Argument(message, nameof(message)).Against.Null();

            var outbox = this.unitOfWork.GetRepository<IMessageOutboxRepository>().Get(message.OutboxId);
            if (outbox == null)
            {
                throw MessageOutboxNotFoundException.Create(message.OutboxId);
            }

            // Unlike the outbox overload, this path does not check status or send mode; the
            // message is sent as given if it belongs to the outbox and is outgoing.
            await this.DispatchMessagesAsync(outbox, new[] { message}, cancellationToken);
        }

        private async Task DispatchMessagesAsync(MessageOutbox outbox, IEnumerable<Message> messages, CancellationToken cancellationToken)
        {
            // The client is created once per call and shared by every message sent in it.
            var settings = this.serializer.Deserialize<EmailOutgoingSettings>(outbox.Settings);
            var client = this.clientFactory.Create(settings);
            Exception error = null;

            foreach (var message in messages)
            {
                // Messages of another outbox and inbound messages are skipped without any status
                // change or repository update.
                if (message.OutboxId.Equals(outbox.Id) && message.Direction == MessageDirection.OUT)
                {
                    error = null; // Redefine para que uma mensagem que gerou erro, não interfira no envio da outra

                    try
                    {
                        var messageInfo = this.CreateMessageInfo(message);
                        var providerId = await client.SendAsync(messageInfo, CancellationToken.None /* Espera pelo envio da mensagem */);

                        message.SetSentStatus(providerId);
                    }
                    catch (Exception ex)
                    {
                        // A failure in building or sending one message is recorded on that
                        // message, and the loop goes on to the next.
                        message.SetErrorStatus(ex);
                        error = ex;
                    }

                    this.unitOfWork.MessageBot().MessageRepository.Update(message);
                    // Cancellation is checked after each message's status is stored, so the loop
                    // stops between messages and the client is still released below.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }

            this.clientFactory.Release(client);

            // Because error is reset for each message, it reflects only the last processed
            // message; e.g. if the first of three fails and the third succeeds, the outbox error
            // is cleared.
            if (error != null)
            {
                // Já irá chamar o "Update"
                outbox.SetError(error);
            }
            else
            {
                outbox.ClearError();
                outbox.Update(); // Atualiza a data de modificação
            }

            this.unitOfWork.MessageBot().MessageOutboxRepository.Update(outbox);
        }

        /// <summary>
        /// Copies sender, subject, body with its MIME type, every To, Cc and Bcc address, each
        /// attachment by file URI, and the message settings into a MessageInfo; Cc and Bcc are
        /// optional and skipped when null.
        /// </summary>
        private MessageInfo CreateMessageInfo(Message message)
        {
            var builder = new MessageInfoBuilder()
                .SetSender(message.Sender.Address, message.Sender.Alias)
                .SetSubject(message.Subject)
                .SetBody(message.Body.Value, message.Body.MimeType);

            foreach (var rcpt in message.Recipient.Addresses)
            {
                builder.AddRecipient(rcpt.Address, rcpt.Alias);
            }

            if (message.Cc != null)
            {
                foreach (var rcpt in message.Cc.Addresses)
                {
                    builder.AddCc(rcpt.Address, rcpt.Alias);
                }
            }

            if (message.Bcc != null)
            {
                foreach (var rcpt in message.Bcc.Addresses)
                {
                    builder.AddBcc(rcpt.Address, rcpt.Alias);
                }
            }

            foreach (var attachment in message.Attachments)
            {
                builder.AddAttachment(attachment.FileUri, attachment.FileName, attachment.MimeType);
            }

            builder.Settings = message.Settings;

            return builder.Build();
        }
    }
}
