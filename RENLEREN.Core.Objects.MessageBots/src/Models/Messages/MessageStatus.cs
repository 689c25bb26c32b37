/*
 * Message lifecycle states; WaitingSend is zero and so is the default.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {
	public enum MessageStatus {
		WaitingSend,
		Sent,
		Delivered,
		Read,
		Error
	}

}
