/*
 * Turns a raw Zenvia web hook JSON string into a MessagePrototype.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia {
	public interface IZenAPIWebHookMessageParser {
		MessagePrototype Parse(string json);
	}

}
