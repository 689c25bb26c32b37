/*
 * Service-level dispatch contract with overloads for a whole MessageOutbox and for a single
 * Message. Both are asynchronous and accept a cancellation token, and their signatures match
 * IMessageOutboxDispatcher.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageDispatcher {
		Task DispatchAsync(MessageOutbox outbox, CancellationToken cancellationToken);
		Task DispatchAsync(Message message, CancellationToken cancellationToken);
	}

}
