using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	/// <summary>
	/// The parameter name inputx stands for an inbox.
	/// </summary>
	public interface IMessageInboxRepository {
		void Update(MessageInbox inputx);
		void Add(MessageInbox inputx);
		MessageInbox Get(MessageInboxId inputxId);
		/// <summary>
		/// Returns every inbox at once, with no filtering or paging.
		/// </summary>
		IList<MessageInbox> All();
	}

}
