/*
 * Pipeline task that pulls in messages for every inbox before passing control on. It reads all
 * inboxes from the repository, asks the receiver to handle each one in turn, then calls the next
 * task.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Core.Objects.MessageBots.Pipelining
{
    public class InboxReceiveAllPipelineTask : PipelineTask<ObjectContext>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageReceiver receiver;

        public InboxReceiveAllPipelineTask(IObjectsUnitOfWork unitOfWork, IMessageReceiver receiver)
        {
            this.unitOfWork = unitOfWork;
            this.receiver = receiver;
        }

        /// <summary>
        /// Each inbox is awaited before the next one starts, and the context's cancellation token
        /// goes to every receive call. An empty inbox list goes straight to next. An exception from
        /// any inbox ends the loop and skips next.
        /// </summary>
        public override async Task InvokeAsync(ObjectContext context, PipelineTaskInvokeDelegate next)
        {
            IList<MessageInbox> inboxes = unitOfWork.GetRepository<IMessageInboxRepository>().All();
            foreach (MessageInbox inbox in inboxes)
            {
                await receiver.ReceiveAsync(inbox, context.CancellationToken);
            }

            await next(context);
        }
    }
}
