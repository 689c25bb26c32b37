/*
 * Wires message events to two handlers: one sends a newly created message right away when its send
 * mode asks for it, and the other threads a message once it is sent outward or delivered inward.
 * Both resolve their services from the provider at construction. Both look the message up by id
 * through the unit of work's repository and skip messages that are not found.
 */
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Extensions.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.EventHandlers
{
    internal class MessageBotEventProfiler : EventProfiler
    {
        public MessageBotEventProfiler()
        {
            this.AddHandler<MessageStatusChangedEventHandler>();
            this.AddHandler<MessageCreateEventHandler>();
        }
    }

    internal class MessageCreateEventHandler : EventHandler<MessageCreatedEvent>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageDispatcher messageDispatcher;

        public MessageCreateEventHandler(System.IServiceProvider serviceProvider) : base(serviceProvider)
        {
            this.messageDispatcher = serviceProvider.GetRequiredService<IMessageDispatcher>();
            this.unitOfWork = serviceProvider.GetRequiredService<IObjectsUnitOfWork>();
        }

        protected override void Handle(MessageCreatedEvent e)
        {
            var repository = unitOfWork.GetRepository<IMessageRepository>();

            Message message = repository.Get(e.MessageId);

            // Only immediate messages are sent here; Wait blocks the handling thread until
            // dispatch ends, and a failure surfaces as an AggregateException.
            if (message is object && message.SendMode == MessageSendMode.Immediate)
                Task.Run(async () => await this.messageDispatcher.DispatchAsync(message, System.Threading.CancellationToken.None)).Wait();
        }
    }

    internal class MessageStatusChangedEventHandler : EventHandler<MessageStatusChangedEvent>
    {
        private readonly IMessageThreader threader;
        private readonly IObjectsUnitOfWork unitOfWork;

        public MessageStatusChangedEventHandler(System.IServiceProvider serviceProvider) : base(serviceProvider)
        {
            this.threader = serviceProvider.GetRequiredService<IMessageThreader>();
            this.unitOfWork = serviceProvider.GetRequiredService<IObjectsUnitOfWork>();
        }

        protected override void Handle(MessageStatusChangedEvent e)
        {
            var repository = unitOfWork.GetRepository<IMessageRepository>();

            Message message = repository.Get(e.MessageId);

            // A missing message ends handling before Complete is called.
            if (message is null)
                return;

            // && binds tighter than ||, so this reads as (OUT and Sent) or (IN and Delivered);
            // e.g. an outgoing message marked Delivered is not threaded.
            if (e.Direction == MessageDirection.OUT && e.Status == MessageStatus.Sent || e.Direction == MessageDirection.IN && e.Status == MessageStatus.Delivered)
                threader.Thread(new Message[] { message }, System.Threading.CancellationToken.None);

            // Runs whether or not threading happened.
            unitOfWork.Complete();
        }
    }
}
