/*
 * Builds the Zenvia-specific parts that the message bot engine asks for: an outbox dispatcher, a
 * bot execution handler, a settings validator, a message threader, a text message factory and
 * webhook handlers. The serializer, hasher and localizations are taken once in the constructor and
 * shared by every object created here. Services such as the unit of work and the API client
 * factories are resolved from the service provider on each Create call, so each returned object
 * gets whatever instance the container supplies at that moment. Dispatchers handed out here go
 * back through ReleaseDispatcher.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Caching;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.WebHooks;
using RENLEREN.Extensions.Objects.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    public class ZenviaMessageProviderFactory : IMessageProviderFactory
    {
        /// <summary>
        /// Each Create method resolves its services from this provider at call time rather than at
        /// construction.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        private readonly IJsonSerializer serializer;
        private readonly IHashProvider hasher;
        private readonly MessageBotLocalization messageBotLocalization;
        private readonly ZenviaProviderLocalization zenviaLocalization;

        /// <summary>
        /// The provider object model this factory serves; the validator it creates casts the bot's
        /// provider to this type.
        /// </summary>
        public Type ProviderObjectModelType => typeof(ZenviaProvider);

        public ZenviaMessageProviderFactory(IServiceProvider serviceProvider, IJsonSerializer serializer, IHashProvider hasher,
            MessageBotLocalization messageBotLocalization, ZenviaProviderLocalization zenviaLocalization)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            this.messageBotLocalization = messageBotLocalization;
            this.zenviaLocalization = zenviaLocalization ?? throw new ArgumentNullException(nameof(zenviaLocalization));
        }

        public IMessageOutboxDispatcher CreateDispatcher()
        {
            return new ZenviaOutboxDispatcher(serviceProvider.GetRequiredService<IObjectsUnitOfWork>(), serviceProvider.GetRequiredService<IZenAPIClientFactory>(), serializer);
        }

        /// <summary>
        /// Disposes the dispatcher only when it implements IDisposable; otherwise the call does
        /// nothing.
        /// </summary>
        public void ReleaseDispatcher(IMessageDispatcher dispatcher)
        {
            if (dispatcher is IDisposable disposable)
                disposable.Dispose();
        }

        public IMessageBotExecutionHandler CreateMessageBotExecutionHandler()
        {
            // A new template parser factory is built for every handler, sharing the container's
            // cache provider and template API client factory.
            var templateFactory = new ZenviaTemplateParserFactory(serviceProvider.GetRequiredService<ICacheProvider>(), serviceProvider.GetRequiredService<IZenAPITemplateClientFactory>());
            return new ZenviaMessageBotExecutionHandler(serializer,
                serviceProvider.GetRequiredService<IMessageBotAttachmentGenerator>(),
                templateFactory,
                serviceProvider.GetRequiredService<IBlobUrlGenerator>(),
                hasher, messageBotLocalization, zenviaLocalization);
        }

        public IMessageProviderValidator CreateProviderValidator()
        {
            return new ZenviaProviderValidator(zenviaLocalization);
        }

        public IMessageInboxReceiver CreateReceiver()
        {
            // This factory has no receiver, so any caller asking for one gets
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public IMessageProviderThreader CreateThreader()
        {
            return new ZenviaMessageThreader(serviceProvider.GetRequiredService<IObjectsUnitOfWork>(), hasher);
        }

        public IWebHookHandler CreateWebHookHandler(string webHookName)
        {
            Guard.Argument(webHookName, nameof(webHookName)).Against.NullOrWhiteSpace();

            // Upper-casing makes the match case-insensitive, so 'message' and 'Message_Status'
            // both resolve, while an unknown name such as 'delivery' falls to the default and
            // throws ArgumentException.
            switch (webHookName.ToUpper())
            {
                case "MESSAGE":
                    return serviceProvider.GetRequiredService<WebHooks.ZenAPIMessageWebHookHandler>();
                case "MESSAGE_STATUS":
                    return serviceProvider.GetRequiredService<WebHooks.ZenAPIMessageStatusWebHookHandler>();
                default:
                    throw new ArgumentException($"No handler for Web Hook '{webHookName}'.", nameof(webHookName));
            }
        }

        public ITextMessageFactory CreateTextMessageFactory(bool deferredSend)
        {
            return new ZenviaMessageFactory(serializer, deferredSend);
        }
    }
}
