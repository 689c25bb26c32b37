/*
 * Runs a MessageBot with a map of parameter names to objects inside an ObjectContext. Unlike most
 * contracts here, it takes no cancellation token.
 */
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.Pipelining;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageBotExecutor {
		Task ExecuteAsync(MessageBot messageBot, IDictionary<string, object> parameters, ObjectContext context);
	}

}
