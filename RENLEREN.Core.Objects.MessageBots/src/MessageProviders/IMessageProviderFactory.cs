/*
 * Per-provider factory from which the rest of the code obtains each provider-specific service,
 * covering sending, receiving, bot execution, validation, threading, web hooks and text messages.
 */
using RENLEREN.Core.Objects.Shared.WebHooks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageProviderFactory {

		IMessageOutboxDispatcher CreateDispatcher();

		IMessageInboxReceiver CreateReceiver();

		IMessageBotExecutionHandler CreateMessageBotExecutionHandler();

		IMessageProviderValidator CreateProviderValidator();

		IMessageProviderThreader CreateThreader();

		/// <summary>
		/// Picks the web hook handler by its name.
		/// </summary>
		IWebHookHandler CreateWebHookHandler(string webHookName);

		/// <summary>
		/// The deferred-send flag is fixed when the factory is created, not passed per message to
		/// Create.
		/// </summary>
		ITextMessageFactory CreateTextMessageFactory(bool deferredSend);

	}

}
