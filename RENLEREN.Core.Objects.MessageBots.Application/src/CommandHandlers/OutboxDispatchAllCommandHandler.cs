/*
 * Dispatches every stored outbox on demand. It loads all outboxes, awaits the dispatcher on each
 * one in sequence, and then calls Complete on the unit of work. The command carries no data; its
 * type alone selects this handler.
 */
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class OutboxDispatchAllCommandHandler : ICommandHandler<OutboxDispatchAllCommand>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageDispatcher dispatcher;

        public OutboxDispatchAllCommandHandler(IObjectsUnitOfWork unitOfWork, IMessageDispatcher dispatcher)
        {
            this.unitOfWork = unitOfWork;
            this.dispatcher = dispatcher;
        }

        public async Task Handle(OutboxDispatchAllCommand command, CancellationToken cancellationToken)
        {
            var outboxes = unitOfWork.GetRepository<IMessageOutboxRepository>().All();
            foreach (var outbox in outboxes)
            {
                // An exception from one dispatch ends the loop, so later outboxes are skipped and
                // Complete is not called.
                await dispatcher.DispatchAsync(outbox, cancellationToken);
            }
            unitOfWork.Complete();
        }
    }
}
