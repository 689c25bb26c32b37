/*
 * Persistence contract for message outboxes: add, update, fetch by MessageOutboxId and list all
 * outboxes.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IMessageOutboxRepository {
		void Update(MessageOutbox outbox);
		void Add(MessageOutbox outbox);
		MessageOutbox Get(MessageOutboxId outboxId);
		IList<MessageOutbox> All();
	}

}
