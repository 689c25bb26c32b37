/*
 * Creates one ZenAPITemplateClient per API token, each with its own factory-built HttpClient, and
 * disposes it again on Release.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    /// <summary>
    /// Factory for the <see cref="IZenAPITemplateClient"/> service. 
    /// </summary>
    public class ZenAPITemplateClientFactory : IZenAPITemplateClientFactory {

        private readonly IJsonSerializer serializer;
        private readonly IHttpClientFactory httpClientFactory;

        public ZenAPITemplateClientFactory(IJsonSerializer serializer, IHttpClientFactory httpClientFactory) {
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        /// <summary>
        /// The token is not checked here; the client constructor throws for a null or blank token.
        /// </summary>
        public IZenAPITemplateClient Create(string apiToken) {
            return new ZenAPITemplateClient(this.serializer, this.httpClientFactory, apiToken);
        }

        /// <summary>
        /// Anything that is not IDisposable, null included, is left alone; otherwise Dispose frees
        /// the client's HttpClient.
        /// </summary>
        public void Release(IZenAPITemplateClient client) {
            if (client is IDisposable disposableClient) {
                disposableClient.Dispose();
            }
        }

    }

}
