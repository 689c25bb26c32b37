/*
 * Groups email messages into conversation threads stored through the unit of work. For each
 * message, Thread finds the root message, derives a thread id by hashing the root's provider type
 * and provider id, and then either creates a thread or adds to the existing one. The root is the
 * first referenced provider id, looked up first in the same batch and then in the message
 * repository, or the message itself when it is outgoing with no references. A message from another
 * provider, or one whose root cannot be found, stops the batch with an InvalidOperationException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    internal class EmailMessageThreader : IMessageProviderThreader
    {
        /// <summary>
        /// The missing-root error text comes from a default instance created here, not from one
        /// passed in.
        /// </summary>
        private readonly EmailProviderLocalization localization = new EmailProviderLocalization();

        private readonly IHashProvider hasher;

        private readonly IObjectsUnitOfWork unitOfWork;

        public EmailMessageThreader(
            IObjectsUnitOfWork unitOfWork,
            IHashProvider hasher)
        {
            this.unitOfWork = unitOfWork;
            this.hasher = hasher;
        }

        /// <summary>
        /// Messages are handled in order, so when one throws, those before it have already been
        /// added or updated in the unit of work.
        /// </summary>
        public void Thread(IEnumerable<Message> messages, CancellationToken cancellationToken)
        {
            Guard.Argument(messages, nameof(messages)).Against.Null();

            foreach (var message in messages)
            {
                if (!EmailProviderConstants.ProviderName.Equals(message.ProviderType, System.StringComparison.OrdinalIgnoreCase))
                {
                    throw new System.InvalidOperationException($"Unexpected provider type '{message.ProviderType}'.");
                }

                // The whole batch is passed in, so a root that arrives together with its reply is
                // found without a repository lookup.
                var rootMessage = this.FindRootMessage(message, messages);

                // Every message with the same root maps to the same id, which is how a reply finds
                // the thread created for the original.
                var messageThreadId = this.GenerateThreadId(rootMessage);
                var messageThread = this.unitOfWork.GetRepository<IMessageThreadRepository>().Get(messageThreadId);
                if (messageThread == null)
                {
                    #region Preenche os participantes

                    // The new thread's participants are the sender, every To address and, when
                    // present, every Cc and Bcc address, all stamped with the message's status
                    // change time; duplicates are not filtered here.
                    var participants = new List<MessageThreadParticipant>();
                    participants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(message.Sender.Address), message.Sender.Alias, message.StatusChangedTime));

                    foreach (var recipient in message.Recipient.Addresses)
                    {
                        participants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime));
                    }

                    if (message.Cc != null)
                    {
                        foreach (var recipient in message.Cc.Addresses)
                        {
                            participants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime));
                        }
                    }

                    if (message.Bcc != null)
                    {
                        foreach (var recipient in message.Bcc.Addresses)
                        {
                            participants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime));
                        }
                    }

                    #endregion

                    var threadMessages = new List<MessageThreadMessage>();
                    threadMessages.Add(new MessageThreadMessage(message.Id, message.StatusChangedTime));
                    // The root is recorded with its own status change time, so a thread first
                    // created from a reply also lists the original message.
                    threadMessages.Add(new MessageThreadMessage(rootMessage.Id, rootMessage.StatusChangedTime));

                    messageThread = MessageThread.Create(messageThreadId, rootMessage.Subject, participants, threadMessages);
                    this.unitOfWork.GetRepository<IMessageThreadRepository>().Add(messageThread);
                }
                else
                {
                    // O grafo de e-mails é complexo e impossível de rastrear caso alguem remova o 'cc' ou o destinatário de algum e-mail,
                    // por isso adciona-se todos,
                    messageThread.AddParticipant(new MessageThreadParticipantId(message.Sender.Address), message.Sender.Alias, message.StatusChangedTime);
                    foreach (var recipient in message.Recipient.Addresses)
                    {
                        messageThread.AddParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime);
                    }

                    if (message.Cc != null)
                    {
                        foreach (var recipient in message.Cc.Addresses)
                        {
                            messageThread.AddParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime);
                        }
                    }

                    if (message.Bcc != null)
                    {
                        foreach (var recipient in message.Bcc.Addresses)
                        {
                            messageThread.AddParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime);
                        }
                    }

                    // Only the current message is added here, because the root entry was added
                    // when this thread was first created.
                    messageThread.TryAddMessage(message.Id, message.StatusChangedTime);
                    this.unitOfWork.GetRepository<IMessageThreadRepository>().Update(messageThread);
                }

                // Cancellation is checked only after a message is fully handled, so stopping never
                // leaves the current message half processed.
                if (cancellationToken.IsCancellationRequested)
                {
                    // Sai do 'foreach'
                    return;
                }
            }
        }

        /// <summary>
        /// Takes the first referenced provider id as the root; e.g. a reply whose references are
        /// [A, B] is threaded under A. A is searched by ProviderId in the batch, then through
        /// GetByProviderId with the message's provider type.
        /// </summary>
        private Message FindRootMessage(Message message, IEnumerable<Message> availableMessages)
        {
            if (message.ReferencedProviderId?.Count > 0)
            {
                var rootMessageId = message.ReferencedProviderId.First();

                if (availableMessages.Any())
                {
                    var rootMessage = availableMessages.FirstOrDefault(m => rootMessageId.Equals(m.ProviderId));
                    if (rootMessage != null)
                    {
                        return rootMessage;
                    }
                }

                var repository = this.unitOfWork.GetRepository<IMessageRepository>();
                var rootMessageFromDB = repository.GetByProviderId(message.ProviderType, rootMessageId);
                if (rootMessageFromDB != null)
                {
                    return rootMessageFromDB;
                }
            }
            else if (message.Direction == MessageDirection.OUT)
            {
                return message;
            }

            // Reached when a referenced root is in neither the batch nor the repository, or when
            // an incoming message has no references.
            throw new System.InvalidOperationException(this.localization.MissingRootMessageForThreadId(message.Id.Value.ToString("N")));
        }

        /// <summary>
        /// Joins provider type, a tab and the provider id value, encodes the text as UTF-8 and
        /// hashes it with SHA-1; e.g. type "Email" and provider id "abc" hash "Email", a tab, then
        /// "abc". The tab keeps the two parts apart.
        /// </summary>
        private MessageThreadId GenerateThreadId(Message rootMessage)
        {
            if (rootMessage == null)
            {
                throw new System.ArgumentNullException(nameof(rootMessage));
            }

            StringBuilder builder = new StringBuilder()
                // A junção do ID da mensagem com a família da origem, permite identificar
                .Append(rootMessage.ProviderType)
                .Append("\t")
                // Ao usar o ID da mensagem do provedor, evita que assuntos diferentes com mesmo 'Thread Index' gerem dois
                // 'message thread' diferentes
                .Append(rootMessage.ProviderId?.Value);

            return new MessageThreadId(this.hasher.SHA1(Encoding.UTF8.GetBytes(builder.ToString())));
        }
    }
}
