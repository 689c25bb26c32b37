/*
 * Whether a message goes OUT or comes IN; OUT is zero and so is the default.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {
	public enum MessageDirection {
		OUT,
		IN
	}

}
