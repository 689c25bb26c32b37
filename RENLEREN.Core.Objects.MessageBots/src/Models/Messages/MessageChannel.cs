/*
 * Channels a message can travel over; Email is zero and so is the default.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {

	public enum MessageChannel {
		Email,
		WhatsApp,
		SMS,
		RCS,
		Telegram,
		Instagram,
		Facebook
	}

}
