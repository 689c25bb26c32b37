/*
 * Contract for message content kinds that name themselves through a Type string.
 */
namespace RENLEREN.Core.Objects.MessageBots.Contents {
	public interface IMessageContent {
		string Type { get; }
	}

}
