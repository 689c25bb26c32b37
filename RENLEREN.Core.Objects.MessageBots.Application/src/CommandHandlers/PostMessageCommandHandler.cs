/*
 * Queues a text message on an outbox and returns the new message's id. Handle looks up the outbox
 * by id and gets the provider factory registered for that outbox's provider type. From it, it
 * takes a text message factory, deferred or not as the command says, and builds the message from
 * the outbox, the parsed recipient, the subject and the text. The message is then added to the
 * message repository, and Complete is called.
 */
using System;
using System.Threading;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.MessageProviders;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class PostMessageCommandHandler : ICommandHandler<PostMessageCommand, PostMessageCommandResult>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly MessageProviderFactories messageProviderFactories;

        public PostMessageCommandHandler(IObjectsUnitOfWork unitOfWork, MessageProviderFactories messageProviderFactories)
        {
            this.unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
            this.messageProviderFactories = messageProviderFactories ?? throw new ArgumentNullException(nameof(messageProviderFactories));
        }
        /// <summary>
        /// All the work here is synchronous, so results are wrapped with Task.FromResult rather
        /// than the method being async.
        /// </summary>
        public Task<PostMessageCommandResult> Handle(PostMessageCommand command, CancellationToken cancellationToken)
        {
            Guard.Argument(command, nameof(command)).Against.Null();
            var id = new MessageOutboxId(command.OutboxId);
            var outbox = unitOfWork.GetRepository<IMessageOutboxRepository>().Get(id);
            // An unknown outbox yields a result with Found false and no MessageId instead of an
            // exception, and nothing is added or completed.
            if (outbox is null) { return Task.FromResult(PostMessageCommandResult.NotFound()); }
            var factory = messageProviderFactories.GetFactory(outbox.ProviderType);
            var message = factory.CreateTextMessageFactory(command.Deferred).Create(outbox, MessageAddressCollection.Parse(command.Recipient), command.Subject, command.MessageText);
            unitOfWork.GetRepository<IMessageRepository>().Add(message);
            // The id returned to the caller is read from the message after Complete has run.
            unitOfWork.Complete();
            return Task.FromResult(new PostMessageCommandResult(message.Id));
        }
    }
}
