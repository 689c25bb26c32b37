/*
 * Sends one message to the remote messaging API's channel endpoint and turns the reply into a
 * ZenviaMessageResult or a ZenviaProviderException. The constructor sets the HttpClient's base
 * address, token header and JSON Accept header once, so every later request shares them. One
 * SendAsync posts a JSON body the caller has already built. The other turns a MessageInfo into a
 * body through CreateContent, which maps the message body by its MIME type and each attachment to
 * a file item, and then posts it through SendInternal. Both send paths build the same URL and read
 * the reply the same way. Dispose releases the HttpClient obtained from the factory.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN;
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.Contents;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Serialization;
using IZenviaContent = RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels.IZenviaContent;
using ZenAPILocationContent = RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels.ZenAPILocationContent;
using ZenAPITemplateContent = RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels.ZenAPITemplateContent;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    class ZenAPIClient : IDisposable, IZenAPIClient {

        private readonly IBlobUrlGenerator blobUrlGenerator;
        private readonly IJsonSerializer serializer;
        private readonly ZenviaProviderSettings settings;
        /// <summary>
        /// Default address, used when ZENVIA_API_URL is unset or empty.
        /// </summary>
        private const string BaseURL = "https://api.zenvia.com/v2/";
        /// <summary>
        /// Owned by this instance, reused for every request and disposed in Dispose.
        /// </summary>
        private readonly HttpClient httpClient;

        public ZenAPIClient(IJsonSerializer serializer, IBlobUrlGenerator blobUrlGenerator, ZenviaProviderSettings settings, IHttpClientFactory httpClientFactory) {

            Guard.Argument(serializer, nameof(serializer)).Against.Default();
            Guard.Argument(blobUrlGenerator, nameof(blobUrlGenerator)).Against.Default();
            Guard.Argument(settings, nameof(settings)).Against.Null();
            Guard.Argument(httpClientFactory, nameof(httpClientFactory)).Against.Null();

            // Every request path is built from the channel, so it must be known before any send.
            if (string.IsNullOrEmpty(settings.Channel)) {
                throw new ArgumentException("Zenvia message channel not specified.", nameof(settings));
            }

            this.serializer = serializer;
            this.blobUrlGenerator = blobUrlGenerator;
            this.settings = settings;

            this.httpClient = httpClientFactory.Create();
            // The trailing slash is removed because each request adds its own leading slash to
            // BaseAddress.AbsoluteUri. The base URI has a path, so AbsoluteUri keeps the result
            // without a trailing slash, giving "…/v2/channels/sms/messages".
            // ZENVIA_API_URL, when set, replaces the API's address ("http://host:port/v2").
            this.httpClient.BaseAddress = new Uri((Environment.GetEnvironmentVariable("ZENVIA_API_URL") is { Length: > 0 } url ? url : BaseURL).TrimEnd('/'));
            // The token goes in a default header, so every request from this client carries it.
            this.httpClient.DefaultRequestHeaders.Add("X-API-TOKEN", settings.ApiToken);
            this.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Posts caller-built, non-blank JSON as it is, with no content mapping; the reply is
        /// handled the same way as in SendInternal.
        /// </summary>
        public async Task<ZenviaMessageResult> SendAsync(string jsonRequest, CancellationToken cancellationToken) {

            Guard.Argument(jsonRequest, nameof(jsonRequest)).Against.NullOrWhiteSpace();

            using (var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json")) {

                // For a channel named "Chat" the path ends in "/channels/chat/messages"; the
                // channel is lowercased on each request.
                using var response = await this.httpClient.PostAsync(
                    this.httpClient.BaseAddress.AbsoluteUri + $"/channels/{this.settings.Channel.ToLower()}/messages",
                    content,
                    cancellationToken);

                // The body is read before the status check because both the success branch and the
                // error branch parse it.
                var json = await response.Content.ReadAsStringAsync();

                // Only status 200 counts as success; any other status, including other 2xx codes,
                // goes to the error branch.
                if (response.StatusCode == HttpStatusCode.OK) {
                    var success = serializer.Deserialize<ZenAPISuccess>(json);
                    // When the reply has no Channel, the configured channel is used.
                    return new ZenviaMessageResult(
                        success.Id,
                        success.From,
                        success.To,
                        success.Direction,
                        success.Channel ?? this.settings.Channel,
                        success.Timestamp
                    );
                }
                else {

                    var error = serializer.Deserialize<ZenAPIError>(json);

                    string details = null;
                    // Each detail becomes "Code: Message", plus " (Path)" when a path exists, and
                    // details are joined by ". ". For details (A, m, p) and (B, n, no path) this
                    // gives "A: m (p). B: n".
                    if (error?.Details?.Count > 0) {
                        details = string.Join(". ", error.Details.Select(d => d.Code + ": " + d.Message + (string.IsNullOrEmpty(d.Path) ? null : " (" + d.Path + ")")));
                    }

                    // When the body has no error object or lacks fields, the numeric status (for
                    // example "400") becomes the code, and the reason phrase, or "", becomes the
                    // message.
                    throw ZenviaProviderException.APIException(error?.Code ?? ((int)response.StatusCode).ToString(), error?.Message ?? response.ReasonPhrase ?? "", details);

                }

            }

        }

        /// <summary>
        /// Checks the argument, then hands off to SendInternal, which builds the body from
        /// messageInfo.
        /// </summary>
        public async Task<ZenviaMessageResult> SendAsync(MessageInfo messageInfo, CancellationToken cancellationToken) {

            Guard.Argument(messageInfo, nameof(messageInfo)).Against.Null();

            return await this.SendInternal(messageInfo, cancellationToken);

        }

        /// <summary>
        /// Uses the same URL, status check and error handling as the string SendAsync; only the
        /// source of the body differs.
        /// </summary>
        private async Task<ZenviaMessageResult> SendInternal(MessageInfo messageInfo, CancellationToken cancellationToken) {

            Guard.Argument(messageInfo, nameof(messageInfo)).Against.Null();

            // Disposing the content after the post releases its buffer, and the response is
            // disposed when the method ends.
            using (var content = CreateContent(messageInfo, cancellationToken)) {

                using var response = await this.httpClient.PostAsync(
                    this.httpClient.BaseAddress.AbsoluteUri + $"/channels/{this.settings.Channel.ToLower()}/messages", 
                    content, 
                    cancellationToken);

                var json = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK) {
                    var success = serializer.Deserialize<ZenAPISuccess>(json);
                    return new ZenviaMessageResult(
                        success.Id, 
                        success.From, 
                        success.To, 
                        success.Direction, 
                        success.Channel ?? this.settings.Channel, 
                        success.Timestamp
                    );
                }
                else {

                    var error = serializer.Deserialize<ZenAPIError>(json);

                    string details = null;
                    if (error?.Details?.Count > 0) {
                        details = string.Join(". ", error.Details.Select(d => d.Code + ": " + d.Message + (string.IsNullOrEmpty(d.Path) ? null : " (" + d.Path + ")")));
                    }

                    throw ZenviaProviderException.APIException(error?.Code ?? ((int)response.StatusCode).ToString(), error?.Message ?? response.ReasonPhrase ?? "", details);

                }

            }

        }

        /// <summary>
        /// Builds the JSON body: the body items come first, then the attachment items, with the
        /// sender and the first recipient as the addresses.
        /// </summary>
        private StringContent CreateContent(MessageInfo messageInfo, CancellationToken cancellationToken) {

            var contents = new System.Collections.Generic.List<IZenviaContent>();

            // The per-message settings JSON is parsed only when it is non-blank; otherwise a
            // default settings object supplies the SMS encoding.
            var providerSettings = !string.IsNullOrWhiteSpace(messageInfo.Settings) ?
                this.serializer.Deserialize<ZenviaMessageSettings>(messageInfo.Settings) : new ZenviaMessageSettings();

            // An empty body adds no item, so a message can carry attachments alone.
            if (!string.IsNullOrEmpty(messageInfo.Body)) {

                // The MIME type chooses the mapping. The comparison is exact and case-sensitive,
                // so any other type, null included, falls through to the plain-text branch.
                if (string.Equals("application/vnd.renleren.messages.contents.template+json", messageInfo.BodyMimeType)) {

                    var template = serializer.Deserialize<MessageContentTemplate>(messageInfo.Body);

                    contents.Add(new ZenAPITemplateContent(template.TemplateId, template.Fields));

                }
                else if (string.Equals("application/vnd.renleren.messagebot.contents.location+json", messageInfo.BodyMimeType)) {

                    var location = serializer.Deserialize<MessageContentLocation>(messageInfo.Body);

                    contents.Add(new ZenAPILocationContent(location.Lat, location.Lng, location.Name, location.Address));

                }
                else if (string.Equals("application/vnd.renleren.messages.contents.mixed+json", messageInfo.BodyMimeType)) {

                    var mixed = serializer.Deserialize<MessageContentMixed>(messageInfo.Body);

                    // Only template, location and text parts are mapped, and other part types are
                    // skipped. Text parts in this branch get no SMS encoding.
                    foreach (var content in mixed.Contents) {

                        if (content is MessageContentTemplate template) {
                            contents.Add(new ZenAPITemplateContent(template.TemplateId, template.Fields));
                        }
                        else if (content is MessageContentLocation location) {
                            contents.Add(new ZenAPILocationContent(location.Lat, location.Lng, location.Name, location.Address));
                        }
                        else if (content is MessageContentText text) {
                            contents.Add(new ZenAPITextContent(text.Text));
                        }

                    }

                }
                else {

                    var textContent = new ZenAPITextContent(messageInfo.Body);

                    // The channel match ignores case, so "sms" and "SMS" both set the encoding.
                    if ("SMS".Equals(settings.Channel, StringComparison.OrdinalIgnoreCase)) {
                        textContent.ConfigureSMS(providerSettings.SMSEncodingStrategy);
                    }

                    contents.Add(textContent);
                }

            }

            // Each attachment becomes one file item, added after the body items in attachment
            // order.
            foreach (var attachment in messageInfo.Attachments) {

                string fileUrl;

                BlobReferenceResourceName referenceName = default;
                // A blob reference URI is turned into a download URL by the generator; any other
                // URI is sent in its absolute form.
                if (BlobReferenceResourceName.TryParse(attachment.FileUri, ref referenceName)) {
                    fileUrl = blobUrlGenerator.GetDownloadUrl(new BlobReferenceId(referenceName.BlobReferenceId), referenceName.FileName);
                }
                else {
                    fileUrl = attachment.FileUri.AbsoluteUri;
                }

                // No caption is set, so the item's label falls back to the file name.
                contents.Add(new ZenAPIFileContent(fileUrl, attachment.MimeType, null, attachment.FileName));
            }

            // Only the first recipient is addressed; with no recipients, To is null.
            string to = messageInfo.Recipients.FirstOrDefault()?.Address;

            return new StringContent(
                serializer.Serialize(
                    new ZenAPIMessagePost(this.settings.Sender, to, contents)), 
                    Encoding.UTF8, 
                    "application/json");
        }

        /// <summary>
        /// Disposing the factory-built HttpClient also disposes its handler chain, including any
        /// logging handler.
        /// </summary>
        public void Dispose() {
            this.httpClient.Dispose();
        }

    }

}
