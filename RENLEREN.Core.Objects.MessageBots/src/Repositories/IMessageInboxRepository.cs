/*
 * Persistence contract for message inboxes: add, update, fetch by MessageInboxId and list all
 * inboxes.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IMessageInboxRepository {
		void Update(MessageInbox inbox);
		void Add(MessageInbox inbox);
		MessageInbox Get(MessageInboxId inboxId);
		IList<MessageInbox> All();
	}

}
