/*
 * Thread runs synchronously over the whole batch given as one IEnumerable, with a cancellation
 * token as its only other input.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Collections.Generic;
using System.Threading;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	/// <summary>
	/// Service-level counterpart of IMessageProviderThreader.
	/// </summary>
	public interface IMessageThreader {
		void Thread(IEnumerable<Message> messages, CancellationToken cancellationToken);
	}

}
