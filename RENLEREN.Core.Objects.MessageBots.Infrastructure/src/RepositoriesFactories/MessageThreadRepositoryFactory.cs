/*
 * Creates a new MessageThreadRepository for the given connection context on each call, for code
 * that asks only for this repository type.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.RepositoriesFactories
{
   public class MessageThreadRepositoryFactory : IRepositoryFactory<IMessageThreadRepository> {
      public IMessageThreadRepository Create(IConnectionContext connectionContext)
      {
         return new MessageThreadRepository(connectionContext);
      }
   }
}
