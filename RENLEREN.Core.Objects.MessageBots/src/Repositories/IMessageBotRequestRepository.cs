/*
 * Stores and fetches message bot requests by MessageBotRequestId; it offers no update or delete.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IMessageBotRequestRepository {
		void Add(MessageBotRequest request);
		MessageBotRequest Get(MessageBotRequestId requestId);
	}

}
