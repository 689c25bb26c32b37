/*
 * Dispatches a single outbox chosen by id. Handle checks the command, wraps the id string in a
 * MessageOutboxId, loads the outbox, awaits the dispatcher on it, and calls Complete on the unit
 * of work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class OutboxDispatchCommandHandler : ICommandHandler<OutboxDispatchCommand>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageDispatcher dispatcher;

        public OutboxDispatchCommandHandler(IObjectsUnitOfWork unitOfWork, IMessageDispatcher dispatcher)
        {
            this.unitOfWork = unitOfWork;
            this.dispatcher = dispatcher;
        }

        public async Task Handle(OutboxDispatchCommand command, CancellationToken cancellationToken)
        {
            Guard.Argument(command, nameof(command)).Against.Null();
            Guard.Argument(command.OutboxId, nameof(command.OutboxId)).Against.NullOrEmpty();
            var id = new MessageOutboxId(command.OutboxId);
            // A missing outbox is treated as an error, raised as InvalidOperationException before
            // any dispatch; the post handler instead returns a not-found result.
            var outbox = unitOfWork.GetRepository<IMessageOutboxRepository>().Get(id) ?? throw new InvalidOperationException($"Outbox not founded: {id}");
            // Complete runs only if the dispatch finishes without throwing.
            await dispatcher.DispatchAsync(outbox, cancellationToken);
            unitOfWork.Complete();
        }
    }
}
