/*
 * Fetches one message template by id from the remote API. The constructor sets the base address,
 * token header and JSON Accept header once on an HttpClient from the factory. GetTemplateAsync
 * reuses that client and returns the parsed template on status 200, or throws a
 * ZenviaProviderException otherwise. Dispose releases the HttpClient.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    internal class ZenAPITemplateClient : IZenAPITemplateClient, IDisposable {

        private readonly IJsonSerializer serializer;
        private const string BaseURL = "https://api.zenvia.com/v2/";
        private readonly HttpClient httpClient;

        /// <summary>
        /// The token is passed in rather than read from settings, so each instance carries the
        /// token it was given.
        /// </summary>
        public ZenAPITemplateClient(IJsonSerializer serializer, IHttpClientFactory httpClientFactory, string apiToken) {

            Guard.Argument(serializer, nameof(serializer)).Against.Null();
            Guard.Argument(httpClientFactory, nameof(httpClientFactory)).Against.Null();
            Guard.Argument(apiToken, nameof(apiToken)).Against.NullOrWhiteSpace();

            this.serializer = serializer;

            this.httpClient = httpClientFactory.Create();
            // Same URL rule as the message client: the trailing slash is removed because the
            // request path supplies its own.
            // ZENVIA_API_URL, when set, replaces the API's address.
            this.httpClient.BaseAddress = new Uri((Environment.GetEnvironmentVariable("ZENVIA_API_URL") is { Length: > 0 } url ? url : BaseURL).TrimEnd('/'));

            this.httpClient.DefaultRequestHeaders.Add("X-API-TOKEN", apiToken);
            this.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<ZenAPITemplate> GetTemplateAsync(string templateId, CancellationToken cancellationToken) {

            Guard.Argument(templateId, nameof(templateId)).Against.NullOrWhiteSpace();

            // Id "abc" gives ".../v2/templates/abc"; the id is appended as given.
            using var response = await this.httpClient.GetAsync(
                this.httpClient.BaseAddress.AbsoluteUri + "/templates/" + templateId,
                cancellationToken);

            var json = await response.Content.ReadAsStringAsync();

            // Only status 200 is success; other statuses, 404 included, go to the error branch.
            if (response.StatusCode == HttpStatusCode.OK) {
                return serializer.Deserialize<ZenAPITemplate>(json);
            } 
            else {

                var error = serializer.Deserialize<ZenAPIError>(json);

                string details = null;
                // Details become "Code: Message (Path)" items joined by ". ", and the path part is
                // left out when it is empty.
                if (error?.Details?.Count > 0) { 
                    details = string.Join(". ", error.Details.Select(d => d.Code + ": " + d.Message + (string.IsNullOrEmpty(d.Path) ? null : " (" + d.Path + ")")));
                }

                // Missing error fields fall back to the numeric status, such as "404", as the
                // code, and to the reason phrase, or "", as the message.
                throw ZenviaProviderException.APIException(error?.Code ?? ((int)response.StatusCode).ToString(), error?.Message ?? response.ReasonPhrase ?? "", details);

            }

        }

        /// <summary>
        /// Disposing the client here also disposes the handler chain of the factory-built client.
        /// </summary>
        public void Dispose() {
            this.httpClient.Dispose();
        }

    }
}
