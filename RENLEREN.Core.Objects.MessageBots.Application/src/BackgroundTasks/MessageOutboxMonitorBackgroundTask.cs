/*
 * Runs as a background task that sends pending output for every stored outbox. Execute loads all
 * outboxes from the repository, awaits the dispatcher on each in sequence, and then calls Complete
 * on the unit of work. It follows the same pattern as the inbox monitor, with the dispatcher in
 * place of the receiver.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks
{
    public class MessageOutboxMonitorBackgroundTask : IBackgroundTask
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageDispatcher dispatcher;

        public MessageOutboxMonitorBackgroundTask(IObjectsUnitOfWork unitOfWork, IMessageDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            this.unitOfWork = unitOfWork;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            var outboxes = unitOfWork.GetRepository<IMessageOutboxRepository>().All();
            foreach (var outbox in outboxes)
            {
                // A cancellation request skips the outboxes not yet reached, and Complete below
                // still runs.
                if (cancellationToken.IsCancellationRequested) { break; }
                await dispatcher.DispatchAsync(outbox, cancellationToken);
            }
            unitOfWork.Complete();
        }

        public override string ToString()
        {
            return "Envio de mensagens";
        }
    }
}
