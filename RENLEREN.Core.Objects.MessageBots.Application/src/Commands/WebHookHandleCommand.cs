/*
 * Carries one web hook call: the provider type and hook name that select the handler, the raw body
 * as Data, and dictionaries of headers and parameters. Provider type and hook name must be
 * non-blank, and both dictionaries must be non-null.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class WebHookHandleCommand : CommandBase
    {
        public WebHookHandleCommand(string providerType, string webHookName, string data, IDictionary<string, string> headers, IDictionary<string, string> parameters)
        {
            Guard.Argument(providerType, nameof(providerType)).Against.NullOrWhiteSpace();
            Guard.Argument(webHookName, nameof(webHookName)).Against.NullOrWhiteSpace();
            Guard.Argument(headers, nameof(headers)).Against.Null();
            Guard.Argument(parameters, nameof(parameters)).Against.Null();
            ProviderType = providerType;
            WebHookName = webHookName;
            // Data is not checked, so it may be null or empty, for example for a call that has no
            // body.
            Data = data;
            Headers = headers;
            Parameters = parameters;
        }
        public string ProviderType { get; }
        public string WebHookName { get; }
        public string Data { get; }
        public IDictionary<string, string> Headers { get; }
        public IDictionary<string, string> Parameters { get; }
    }
}
