/*
 * Holds the channel, API token and sender an outbox is set up with; the dispatcher and the
 * prototype factory read these settings and serialize them as JSON.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    public class ZenviaProviderSettings
    {
        // Para serialização
        protected ZenviaProviderSettings() { }

        /// <summary>
        /// Rejects null, empty or whitespace values; the protected parameterless constructor skips
        /// these checks.
        /// </summary>
        internal ZenviaProviderSettings(string channel, string apiToken, string sender)
        {
            Guard.Argument(channel, nameof(channel)).Against.NullOrWhiteSpace();
            Guard.Argument(apiToken, nameof(apiToken)).Against.NullOrWhiteSpace();
            Guard.Argument(sender, nameof(sender)).Against.NullOrWhiteSpace();

            this.Channel = channel;
            this.ApiToken = apiToken;
            this.Sender = sender;
        }

        public string Channel { get; internal set; }
        public string ApiToken { get; internal set; }
        public string Sender { get; internal set; }
    }
}
