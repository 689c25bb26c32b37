/*
 * Creates one ZenAPIClient per settings object and hands it the shared serializer, blob URL
 * generator and HttpClient factory, so each client gets its own HttpClient. Release disposes a
 * client that implements IDisposable, which frees that HttpClient, so clients should be released
 * after use.
 */
using System;
using RENLEREN;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    /// <summary>
    /// Factory for the <see cref="IZenAPIClient"/> service. 
    /// </summary>
    public class ZenAPIClientFactory : IZenAPIClientFactory {

        private readonly IBlobUrlGenerator blobUrlGenerator;
        private readonly IJsonSerializer serializer;
        private readonly IHttpClientFactory httpClientFactory;

        public ZenAPIClientFactory(IBlobUrlGenerator blobUrlGenerator, IJsonSerializer serializer, IHttpClientFactory httpClientFactory) {
            this.blobUrlGenerator = blobUrlGenerator ?? throw new ArgumentNullException(nameof(blobUrlGenerator));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        }

        /// <summary>
        /// Null settings are rejected here; a missing channel is rejected by the client
        /// constructor.
        /// </summary>
        public IZenAPIClient Create(ZenviaProviderSettings settings) {
            Guard.Argument(settings, nameof(settings)).Against.Null();
            return new ZenAPIClient(this.serializer, this.blobUrlGenerator, settings, this.httpClientFactory);
        }

        /// <summary>
        /// Null and non-disposable clients are left alone, because the type test fails for them.
        /// </summary>
        public void Release(IZenAPIClient client) {
            if (client is IDisposable disposableClient) {
                disposableClient.Dispose();
            }
        }
    }

}
