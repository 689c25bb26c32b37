/*
 * Renders Zenvia message templates by fetching a template's text by id and replacing each {{key}}
 * placeholder with the matching field value. Initialize must supply an API token before
 * ParseAsync, otherwise ParseAsync throws InvalidOperationException. Fetched templates are kept
 * for an hour in a cache named "MessageBot:Zenvia:Templates", so repeated calls skip the remote
 * fetch. A client is created from the factory only on a cache miss and is always handed back to it
 * afterwards. Dispose does nothing.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    using RENLEREN.Core.Objects;
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
    using RENLEREN.Core.Objects.MessageBots.Services;
    using RENLEREN.Core.Objects.Shared.Caching;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public class ZenviaTemplateParser : IDisposable, IMessageBotTemplateParser
    {
        #region Fields...
        /// <summary>
        /// The lifetime of a cached template, counted from the moment it was fetched.
        /// </summary>
        private readonly TimeSpan cacheExpiration = TimeSpan.FromHours(1);
        private readonly ICache cache;
        private readonly IZenAPITemplateClientFactory clientFactory;
        private string _apiToken = null;
        #endregion

        #region Constructor...
        public ZenviaTemplateParser(
            IZenAPITemplateClientFactory clientFactory,
            ICacheProvider cacheProvider)
        {
            this.clientFactory = clientFactory
                ?? throw new ArgumentNullException(nameof(clientFactory));

            // Every parser instance asks the provider for the same named cache.
            this.cache = cacheProvider
                .Get("MessageBot:Zenvia:Templates");
        }
        #endregion

        #region Methods...
        #region Initialize...
        public void Initialize(
            string apiToken)
        {
            Guard.Argument(apiToken, nameof(apiToken)).Against.NullOrWhiteSpace();

            this._apiToken = apiToken;
        }
        #endregion

        #region ParseAsync...
        public async Task<string> ParseAsync(
            string templateId,
            IDictionary<string, string> fields,
            CancellationToken cancellationToken)
        {
            Guard.Argument(templateId, nameof(templateId))
                .Against.NullOrWhiteSpace();

            Guard.Argument(fields, nameof(fields))
                .Against.Null();

            this.EnsureIsInitialized();

            // The cache key is the template id alone; the API token is not part of it.
            if (!cache.TryGet(templateId, out ZenAPITemplate zenApiTemplate))
            {
                var client = this.clientFactory.Create(this._apiToken);

                try
                {
                    zenApiTemplate = await client
                        .GetTemplateAsync(templateId, cancellationToken)
                        .ConfigureAwait(false);

                    cache.Set(templateId, zenApiTemplate, cacheExpiration);
                }
                finally
                {
                    // The client goes back to the factory even when the fetch throws. In that case
                    // nothing is cached and the exception reaches the caller.
                    this.clientFactory.Release(client);
                }
            }

            return this.EvaluateText(zenApiTemplate.Text, fields);
        }
        #endregion

        #region Helpers...
        #region EnsureIsInitialized...
        private void EnsureIsInitialized()
        {
            // Only null is checked here, because Initialize already rejects empty and whitespace
            // tokens.
            if (this._apiToken == null)
            {
                throw new InvalidOperationException($"{nameof(ZenviaTemplateParser)} not initialized.");
            }
        }
        #endregion

        #region EvaluateText...
        private string EvaluateText(
            string text,
            IDictionary<string, string> fields)
        {
            foreach (var field in fields)
            {
                // The interpolated string yields "{{" + key + "}}". Example: key "code" with value
                // "42" turns "Your code is {{code}}" into "Your code is 42". Matching is ordinal
                // and case-sensitive, placeholders without a field stay as they are, and fields
                // are applied in dictionary order, so a value containing another placeholder can
                // be replaced by a later field.
                text = text.Replace($"{{{{{field.Key}}}}}", field.Value);
            }

            return text;
        }
        #endregion
        #endregion
        #endregion

        #region Implementation of IDisposable...
        public void Dispose()
        {
        }
        #endregion
    }
}
