/*
 * Names the Zenvia provider and the vendor MIME types for its messages and its web hook messages.
 * As consts, the values are copied into each referencing assembly at build time.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia {
	public static class ZenviaProviderConstants {
		public const string ProviderName = "Zenvia";
		public const string MessageMimeType = "application/vnd.renleren.exchanges-zenvia.message+json";
		public const string WebHookMessageMimeType = "application/vnd.renleren.exchanges-zenvia.webhooks-message+json";
	}

}
