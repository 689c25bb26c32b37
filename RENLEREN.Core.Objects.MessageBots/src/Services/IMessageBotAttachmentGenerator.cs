/*
 * Produces the attachment prototypes for a bot run from its MessageBotContext, asynchronously and
 * with a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageBotAttachmentGenerator {
		Task<IEnumerable<MessageAttachmentPrototype>> GenerateAsync(
			MessageBotContext context, CancellationToken cancellationToken);
	}

}
