/*
 * Zenvia content payloads identify their kind through a Type string.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels {
	public interface IZenviaContent {
		string Type { get; }
	}

}
