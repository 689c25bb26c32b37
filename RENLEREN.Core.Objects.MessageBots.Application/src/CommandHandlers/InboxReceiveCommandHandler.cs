/*
 * Receives messages for every stored inbox on demand. It loads all inboxes, awaits the receiver on
 * each in turn, and calls Complete on the unit of work once all are done. Unlike the background
 * monitor, it does not check the token inside the loop.
 */
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.MessageProviders;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class InboxReceiveCommandHandler : ICommandHandler<InboxReceiveCommand>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageReceiver receiver;

        public InboxReceiveCommandHandler(IObjectsUnitOfWork unitOfWork, IMessageReceiver receiver)
        {
            this.unitOfWork = unitOfWork;
            this.receiver = receiver;
        }

        public async Task Handle(InboxReceiveCommand command, CancellationToken cancellationToken)
        {
            var inboxes = unitOfWork.GetRepository<IMessageInboxRepository>().All();
            foreach (var inbox in inboxes)
            {
                // The token is only passed to the receiver, so any early stop depends on the
                // receiver honouring it.
                await receiver.ReceiveAsync(inbox, cancellationToken);
            }
            unitOfWork.Complete();
        }
    }
}
