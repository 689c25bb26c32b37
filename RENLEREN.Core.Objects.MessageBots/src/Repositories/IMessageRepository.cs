/*
 * Persistence contract for messages, with id allocation through NextId. A message can also be
 * found by the pair of provider type and provider id. ListAsync and ListProviderIdsAsync share one
 * set of filters, and the second returns only the provider ids of the matches.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IMessageRepository {
		MessageId NextId();
		void Add(Message message);
		void Update(Message message);
		void Delete(Message message);
		Message Get(MessageId id);
		/// <summary>
		/// The provider id is looked up together with providerType rather than on its own;
		/// ExistsByProviderId takes the same pair.
		/// </summary>
		Message GetByProviderId(string providerType, MessageProviderId providerId);
		/// <summary>
		/// Every filter is optional; status defaults to All, which has every status bit set.
		/// </summary>
		Message FindLatest(
			MessageStatusFilter status = MessageStatusFilter.All,
			string providerType = null,
			MessageDirection? direction = null,
			MessageAddress sender = null,
			MessageAddressCollection recipient = null);
		bool ExistsByProviderId(string providerType, MessageProviderId providerId);
		/// <summary>
		/// requestId, outboxId and inboxId are plain strings here, not typed ids; limit and
		/// archived are nullable.
		/// </summary>
		Task<IList<Message>> ListAsync(
			MessageStatusFilter status = MessageStatusFilter.All,
			MessageDirection? direction = null,
			MessageSendMode? sendMode = null,
			string requestId = null,
			string outboxId = null,
			string inboxId = null,
			bool? archived = null,
			int? limit = null);

		Task<IList<MessageProviderId>> ListProviderIdsAsync(
			MessageStatusFilter status = MessageStatusFilter.All,
			MessageDirection? direction = null,
			MessageSendMode? sendMode = null,
			string requestId = null,
			string outboxId = null,
			string inboxId = null,
			bool? archived = null,
			int? limit = null);
	}

}
