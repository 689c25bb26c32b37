/*
 * Builds Zenvia API clients from ZenviaProviderSettings and takes them back through Release.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IZenAPIClientFactory {
		IZenAPIClient Create(ZenviaProviderSettings settings);
		void Release(IZenAPIClient client);
	}

}
