/*
 * Object-model provider identified by its Type string.
 */
namespace RENLEREN.Core.Objects.MessageBots.ObjectModels {
	public interface IMessageProvider {
		string Type { get; }
	}

}
