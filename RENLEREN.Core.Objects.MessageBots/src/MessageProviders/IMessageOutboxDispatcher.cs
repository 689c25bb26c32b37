/*
 * Provider-side dispatch contract with two overloads, one for a whole MessageOutbox and one for a
 * single Message. Both are asynchronous and accept a cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageOutboxDispatcher {
		Task DispatchAsync(MessageOutbox outbox, CancellationToken cancellationToken);
		Task DispatchAsync(Message message, CancellationToken cancellationToken);
	}

}
