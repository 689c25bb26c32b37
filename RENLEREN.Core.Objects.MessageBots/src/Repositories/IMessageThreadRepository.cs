/*
 * Persistence for message threads. GetArray takes a params array, so one call can pass any number
 * of ids and get back an array.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IMessageThreadRepository {

		MessageThread Get(MessageThreadId id);

		MessageThread[] GetArray(params MessageThreadId[] ids);

		void Add(MessageThread messageThread);

		void Update(MessageThread messageThread);

	}

}
