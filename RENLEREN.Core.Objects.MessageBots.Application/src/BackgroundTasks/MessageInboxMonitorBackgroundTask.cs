/*
 * Runs as a background task that pulls new messages into every stored inbox. Execute loads all
 * inboxes through the unit of work's repository and awaits the injected receiver on each one in
 * turn. It then calls Complete once on the same unit of work after the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks
{
    public class MessageInboxMonitorBackgroundTask : IBackgroundTask
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageReceiver receiver;

        public MessageInboxMonitorBackgroundTask(IObjectsUnitOfWork unitOfWork, IMessageReceiver receiver)
        {
            this.unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
            this.receiver = receiver ?? throw new ArgumentNullException(nameof(receiver));
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            var inboxes = unitOfWork.GetRepository<IMessageInboxRepository>().All();
            foreach (var inbox in inboxes)
            {
                // Cancellation is checked only between inboxes. Once it is set, the remaining
                // inboxes are skipped, but Complete below still runs for those already handled.
                if (cancellationToken.IsCancellationRequested) { break; }
                await receiver.ReceiveAsync(inbox, cancellationToken);
            }
            unitOfWork.Complete();
        }

        /// <summary>
        /// Returns a fixed label for the task as its text form.
        /// </summary>
        public override string ToString()
        {
            return "Monitoramento de caixa(s) de entrada";
        }
    }
}
