/*
 * Service-level receive contract for one MessageInbox; its signature matches
 * IMessageInboxReceiver.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageReceiver {
		Task ReceiveAsync(MessageInbox inbox, CancellationToken cancellationToken);
	}

}
