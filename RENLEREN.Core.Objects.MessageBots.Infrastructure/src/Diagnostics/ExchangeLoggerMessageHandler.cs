/*
 * Sits in an HttpClient handler chain and records each request and response as one log entry. The
 * request body is read before forwarding and the response body after, both reindented when they
 * parse as JSON. The combined text goes to the exchange logger with the user name and session id
 * set on the handler. If any step fails, including the debug log call itself, an error entry with
 * the exception and the text gathered so far is written and the exception is rethrown.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics
{
    internal class ExchangeLoggerMessageHandler : DelegatingHandler
    {
        private readonly IExchangeLogger exchangeLogger;

        public ExchangeLoggerMessageHandler(HttpMessageHandler innerHandler, IExchangeLogger exchangeLogger)
            : base(innerHandler)
        {
            this.exchangeLogger = exchangeLogger ?? throw new ArgumentNullException(nameof(exchangeLogger));
        }

        /// <summary>
        /// User name used to log.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Session ID used to log.
        /// </summary>
        public long SessionID { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            var content = new StringBuilder();
            HttpResponseMessage result = null;
            try
            {
                if (request.Content != null)
                {
                    // FormatJson reindents a JSON body and keeps any other body as it is.
                    string requestBody = FormatJson(await request.Content.ReadAsStringAsync());
                    content.AppendLine("/*========== Request ========== */");
                    content.AppendLine(requestBody);
                }

                // The request text is gathered before this call, so it is still in the error entry
                // when sending fails.
                result = await base.SendAsync(request, cancellationToken);

                if (result?.Content != null)
                {
                    string responseBody = FormatJson(await result.Content.ReadAsStringAsync());
                    content.AppendLine();
                    content.AppendLine("/*========== Response ========== */");
                    content.AppendLine(responseBody);
                }

                // The description is the method and URI, such as GET followed by the request
                // address; SessionID is a long, so it reaches the logger as 0 rather than null
                // when never set.
                await exchangeLogger.DebugAsync($"{request.Method}: {request.RequestUri}", content.ToString(), UserName,
                    SessionID);

                return result;
            }
            catch (Exception e)
            {
                await exchangeLogger.ErrorAsync(e.Message, e + Environment.NewLine + Environment.NewLine + content,
                    UserName, SessionID);
                // Disposes any response already received before rethrowing, since the caller never
                // gets it.
                result?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Reparses and reindents JSON for readability; text that is not JSON is returned as it is.
        /// </summary>
        private static string FormatJson(string json)
        {
            try
            {
                // Only JsonException is caught, so text that fails to parse, such as a plain word,
                // is returned unchanged.
                dynamic parsedJson = JsonConvert.DeserializeObject(json);
                return JsonConvert.SerializeObject(parsedJson, Formatting.Indented);
            }
            catch (JsonException)
            {
                return json;
            }
        }
    }
}
