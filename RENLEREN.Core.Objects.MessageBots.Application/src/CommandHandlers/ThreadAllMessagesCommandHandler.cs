/*
 * Groups stored messages into threads on demand. Handle lists every message using the All status
 * filter and copies them into an array. It passes that array to the threader, whose call is
 * synchronous, and then calls Complete on the unit of work.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class ThreadAllMessagesCommandHandler : ICommandHandler<ThreadAllMessagesCommand>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageThreader threader;

        public ThreadAllMessagesCommandHandler(IObjectsUnitOfWork unitOfWork, IMessageThreader threader)
        {
            this.unitOfWork = unitOfWork;
            this.threader = threader;
        }

        public async Task Handle(ThreadAllMessagesCommand command, CancellationToken cancellationToken)
        {
            var messages = await unitOfWork.GetRepository<IMessageRepository>().ListAsync(MessageStatusFilter.All);
            // The token is passed only to the threader; the handler itself never checks it.
            threader.Thread(messages.ToArray(), cancellationToken);
            unitOfWork.Complete();
        }
    }
}
