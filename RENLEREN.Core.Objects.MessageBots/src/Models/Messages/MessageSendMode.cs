/*
 * Undefined is zero, so an unset send mode reads as Undefined rather than Immediate.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {
	public enum MessageSendMode {
		Undefined, 
		Immediate,
		Deferred

	}

}
