/*
 * Contract for sending one MessageInfo by email. It returns the MessageProviderId assigned to the
 * sent message and accepts a cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email {
	public interface IEmailOutgoingClient {

		Task<MessageProviderId> SendAsync(MessageInfo messageInfo, CancellationToken cancellationToken);

	}

}
