/*
 * Builds template clients from an API token string and takes them back through Release.
 */
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IZenAPITemplateClientFactory {
		IZenAPITemplateClient Create(string apiToken);
		void Release(IZenAPITemplateClient client);
	}
}
