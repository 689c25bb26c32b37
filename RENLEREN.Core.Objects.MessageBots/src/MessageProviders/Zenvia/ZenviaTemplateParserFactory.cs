/*
 * Builds a ready-to-use Zenvia template parser for a message bot context. It first checks that the
 * context's provider type is Zenvia, then resolves the API token. Each call returns a new parser
 * that has already been initialized with that token. All parsers share the cache provider and
 * client factory given to this factory.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    using global::RENLEREN.Core.Objects;
    using global::RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels;
    using global::RENLEREN.Core.Objects.MessageBots.Services;
    using global::RENLEREN.Core.Objects.Shared.Caching;
    using System;

    internal class ZenviaTemplateParserFactory : IMessageBotTemplateParserFactory
    {
        #region Fields...
        private readonly ICacheProvider cacheProvider;
        private readonly IZenAPITemplateClientFactory zenAPITemplateClientFactory;
        #endregion

        #region Constructor...
        public ZenviaTemplateParserFactory(
            ICacheProvider cacheProvider,
            IZenAPITemplateClientFactory zenAPITemplateClientFactory) =>
            (this.cacheProvider, this.zenAPITemplateClientFactory) = (cacheProvider
                ?? throw new ArgumentNullException(nameof(cacheProvider)),
                zenAPITemplateClientFactory
                ?? throw new ArgumentNullException(nameof(zenAPITemplateClientFactory)));
        #endregion

        #region Implementation of IMessageBotTemplateParserFactory...
        public IMessageBotTemplateParser Create(
            MessageBotContext context)
        {
            Guard.Argument(context, nameof(context))
                .Against.Null();

            // The provider type is compared ignoring case. A mismatch throws before any parser is
            // created.
            if (!ZenviaProviderConstants.ProviderName
                .Equals(context.Provider.Type, StringComparison.OrdinalIgnoreCase))
            {
                throw UnexpectedMessageProviderException.Create(ZenviaProviderConstants.ProviderName, context.Provider.Type);
            }

            // The cast assumes the bot's provider object is a ZenviaProvider; any other type
            // throws InvalidCastException.
            var messageBotProvider = (ZenviaProvider)context.MessageBot.Provider;

            // The configured APIToken value is used as a key into the context. If the context
            // holds a string under that key, it wins; otherwise the configured value itself
            // becomes the token.
            if (!context.TryGetValue<string>(messageBotProvider.APIToken, out var apiToken))
            {
                apiToken = messageBotProvider.APIToken;
            }

            var result = new ZenviaTemplateParser(
                zenAPITemplateClientFactory,
                cacheProvider);

            // Initialize rejects a null or whitespace token, so a missing token fails here and not
            // on the first ParseAsync.
            result.Initialize(apiToken);

            return result;
        }
        #endregion
    }
}
