/*
 * Contract for running a message bot from its MessageBotContext and producing the resulting
 * Message asynchronously, with a cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Services;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageBotExecutionHandler {
		Task<Message> HandleAsync(MessageBotContext context, CancellationToken cancellationToken);
	}

}
