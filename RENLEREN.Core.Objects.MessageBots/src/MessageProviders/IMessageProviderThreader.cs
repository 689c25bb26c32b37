/*
 * Provider-side contract that arranges a batch of messages into threads, synchronously, with a
 * cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Collections.Generic;
using System.Threading;
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageProviderThreader {
		void Thread(IEnumerable<Message> messages, CancellationToken cancellationToken);
	}

}
