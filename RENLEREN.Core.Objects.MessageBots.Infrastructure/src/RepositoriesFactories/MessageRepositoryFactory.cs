/*
 * Creates a new MessageRepository over the given connection context each time Create is called,
 * exposed only through IMessageRepository.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.RepositoriesFactories
{
   public class MessageRepositoryFactory : IRepositoryFactory<IMessageRepository> {
      public IMessageRepository Create(IConnectionContext connectionContext)
      {
         return new MessageRepository(connectionContext);
      }
   }
}
