/*
 * Builds a Message belonging to an outbox from a recipient collection, a subject and the message
 * text.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface ITextMessageFactory {
		Message Create(
			MessageOutbox outbox,
			MessageAddressCollection recipient,
			string subject,
			string messageText);
	}

}
