/*
 * Acts as one factory for six message bot repository types, and each Create returns a new
 * repository over the connection context it receives. Every Create is implemented explicitly, so a
 * caller reaches one only through the matching IRepositoryFactory<T> interface, and that interface
 * decides which repository it gets. Explicit implementation is what lets six Create methods with
 * the same parameter list but different return types sit in one class.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.RepositoriesFactories
{
   /// <summary>
   /// This list of interfaces decides which Create methods exist, so adding a repository type needs
   /// both a new entry here and a matching explicit Create below.
   /// </summary>
   public class RepositoryFactory : IRepositoryFactory<IMessageRepository>
      , IRepositoryFactory<IMessageThreadRepository>
      , IRepositoryFactory<IMessageOutboxRepository>
      , IRepositoryFactory<IMessageInboxRepository>
      , IRepositoryFactory<IScheduleRepository>
      ,  IRepositoryFactory<IMessageBotRequestRepository>
   {
      IMessageRepository IRepositoryFactory<IMessageRepository>.Create(IConnectionContext connectionContext)
      {
         return new MessageRepository(connectionContext);
      }

      IMessageThreadRepository IRepositoryFactory<IMessageThreadRepository>.Create(IConnectionContext connectionContext)
      {
         return new MessageThreadRepository(connectionContext);
      }

      IMessageOutboxRepository IRepositoryFactory<IMessageOutboxRepository>.Create(IConnectionContext connectionContext)
      {
         return new MessageOutboxRepository(connectionContext);
      }

      IMessageInboxRepository IRepositoryFactory<IMessageInboxRepository>.Create(IConnectionContext connectionContext)
      {
         return new MessageInboxRepository(connectionContext);
      }

      IScheduleRepository IRepositoryFactory<IScheduleRepository>.Create(IConnectionContext connectionContext)
      {
         return new ScheduleRepository(connectionContext);
      }

      IMessageBotRequestRepository IRepositoryFactory<IMessageBotRequestRepository>.Create(IConnectionContext connectionContext)
      {
         return new MessageBotRequestRepository(connectionContext);
      }
   }
}
