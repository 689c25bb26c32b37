/*
 * Provider-side contract that receives for one MessageInbox, asynchronously and with a
 * cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageInboxReceiver {
		Task ReceiveAsync(MessageInbox inbox, CancellationToken cancellationToken);
	}

}
