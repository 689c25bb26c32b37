/*
 * Creates a template parser from a MessageBotContext.
 */
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageBotTemplateParserFactory {
		IMessageBotTemplateParser Create(MessageBotContext context);
	}

}
