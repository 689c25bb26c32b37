/*
 * Sends either a whole outbox or a single message by finding the factory registered for its
 * provider type and asking that factory for a dispatcher on every call; the cancellation token is
 * passed through unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public class MessageDispatcher : IMessageDispatcher
    {
        private readonly MessageProviderFactories factories;

        public MessageDispatcher(MessageProviderFactories factories)
        {
            this.factories = factories;
        }

        public async Task DispatchAsync(MessageOutbox outbox, CancellationToken cancellationToken)
        {
            Guard.Argument(outbox, nameof(outbox)).Against.Null();

            // A blank or unregistered provider type makes GetFactory throw before anything is
            // sent.
            await factories.GetFactory(outbox.ProviderType).CreateDispatcher().DispatchAsync(outbox, cancellationToken);
        }

        public async Task DispatchAsync(Message message, CancellationToken cancellationToken)
        {
            Guard.Argument(message, nameof(message)).Against.Null();

            await factories.GetFactory(message.ProviderType).CreateDispatcher().DispatchAsync(message, cancellationToken);
        }
    }
}
