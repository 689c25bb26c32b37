/*
 * Creates a new ScheduleRepository for each connection context passed in, exposed only as
 * IScheduleRepository.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.RepositoriesFactories
{
   public class ScheduleRepositoryFactory : IRepositoryFactory<IScheduleRepository> {
      public IScheduleRepository Create(IConnectionContext connectionContext)
      {
         return new ScheduleRepository(connectionContext);
      }
   }
}
