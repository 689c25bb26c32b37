/*
 * Fetches a Zenvia template by its id as a ZenAPITemplate, asynchronously and with a cancellation
 * token.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using System.Threading;
using System.Threading.Tasks;
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IZenAPITemplateClient {
		Task<ZenAPITemplate> GetTemplateAsync(string templateId, CancellationToken cancellationToken);
	}
}
