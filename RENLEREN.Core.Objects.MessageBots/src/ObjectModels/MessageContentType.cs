/*
 * Kinds of message content: text, location or template. Text is zero.
 */
namespace RENLEREN.Core.Objects.MessageBots.ObjectModels {
	public enum MessageContentType {
		Text,
		Location,
		Template
	}

}
