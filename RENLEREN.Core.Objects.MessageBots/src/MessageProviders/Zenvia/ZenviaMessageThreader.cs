/*
 * Groups Zenvia messages into conversation threads. For each message it hashes the provider name
 * with the sender and recipient addresses into a thread id, then looks that id up in the shared
 * unit of work's thread repository. A missing thread is created with all participants and the
 * message; an existing one is offered the participants and the message again. Changes are only
 * registered with the repository through Add or Update, and nothing here saves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    internal class ZenviaMessageThreader : IMessageProviderThreader
    {
        private readonly IHashProvider hasher;
        private readonly IObjectsUnitOfWork unitOfWork;

        public ZenviaMessageThreader(IObjectsUnitOfWork unitOfWork, IHashProvider hasher)
        {
            this.unitOfWork = unitOfWork;
            this.hasher = hasher;
        }

        /// <summary>
        /// A message from any other provider throws and stops the loop, leaving the threads already
        /// added or updated for earlier messages in the unit of work.
        /// </summary>
        public void Thread(IEnumerable<Message> messages, CancellationToken cancellationToken)
        {
            Guard.Argument(messages, nameof(messages)).Against.Null();

            foreach (var message in messages)
            {
                if (!ZenviaProviderConstants.ProviderName.Equals(message.ProviderType, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException($"Unexpected provider type '{message.ProviderType}'.");

                // Cálculo da Thread Identificação
                var threadId = GenerateThreadId(message);

                // Montagem dos possiveis participantes dessa thread
                var threadParticipants = new List<MessageThreadParticipant>();
                var threadMessages = new List<MessageThreadMessage>();

                var thread = unitOfWork.GetRepository<IMessageThreadRepository>().Get(threadId);
                if (thread is null)
                {
                    // Participants and the message are stamped with the message's status change
                    // time.
                    threadParticipants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(message.Sender.Address), message.Sender.Alias, message.StatusChangedTime));
                    foreach (var recipient in message.Recipient.Addresses)
                        threadParticipants.Add(new MessageThreadParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime));

                    threadMessages.Add(new MessageThreadMessage(message.Id, message.StatusChangedTime));

                    // The subject names the other party: the sender for incoming messages and the
                    // recipient list for outgoing ones.
                    var subject = message.Direction == MessageDirection.IN ? message.Sender.ToString() : message.Recipient.ToString();
                    thread = MessageThread.Create(threadId, subject, threadParticipants, threadMessages);
                    unitOfWork.GetRepository<IMessageThreadRepository>().Add(thread);
                }
                else
                {
                    // Aqui pode ser que tenha novos participantes desta thread então deveremos tentar adiciona-los caso não existam
                    thread.AddParticipant(new MessageThreadParticipantId(message.Sender.Address), message.Sender.Alias, message.StatusChangedTime);
                    foreach (var recipient in message.Recipient.Addresses)
                        thread.AddParticipant(new MessageThreadParticipantId(recipient.Address), recipient.Alias, message.StatusChangedTime);

                    thread.TryAddMessage(message.Id, message.StatusChangedTime);

                    unitOfWork.GetRepository<IMessageThreadRepository>().Update(thread);
                }

                // Cancellation is checked only after a message is fully handled, so the loop never
                // stops with a thread half-updated.
                if (cancellationToken.IsCancellationRequested)
                    break;
            }
        }

        private MessageThreadId GenerateThreadId(Message message)
        {
            if (message is null)
                throw new ArgumentNullException(nameof(message));

            // Address order is chosen so that both directions list the parties alike. An incoming
            // message from C to B gives the provider name, B, C. An outgoing message from B to C
            // puts the sender first, which gives the same parts when the sender's string form is
            // B.
            var parts = new List<string> { message.ProviderType };

            // A ThreadId é baseada na composição de endereço de Remetente e Destinatário
            if (message.Direction == MessageDirection.IN)
            {
                foreach (var address in message.Recipient.Addresses)
                    parts.Add(address.Address);

                parts.Add(message.Sender.Address);
            }
            else
            {
                parts.Add((string)message.Sender);

                foreach (var address in message.Recipient.Addresses)
                    parts.Add(address.Address);
            }

            // Parts are joined with tab characters, encoded as UTF-8 and hashed with SHA-1, so the
            // same parties in the same order always map to the same thread id.
            return new MessageThreadId(hasher.SHA1(Encoding.UTF8.GetBytes(String.Join("\t", parts))));
        }
    }
}
