/*
 * Runs as a background task that fires message-bot schedules once they are due. For each enabled
 * schedule whose NextOccur has passed, Execute builds a parameter dictionary and runs a
 * MessageBotExecuteCommand through the module. It then marks the schedule executed and updates it
 * in the repository. One Complete call ends the run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Application.Contracts;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks
{
    public class ScheduleMonitorBackgroundTask : IBackgroundTask
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageBotModule messageBotModule;

        public ScheduleMonitorBackgroundTask(IObjectsUnitOfWork unitOfWork, IMessageBotModule messageBotModule)
        {
            this.unitOfWork = unitOfWork;
            this.messageBotModule = messageBotModule;
        }

        public async Task Execute(CancellationToken cancellationToken)
        {
            var repository = unitOfWork.GetRepository<IScheduleRepository>();
            var schedules = repository.List(true);
            foreach (var schedule in schedules)
            {
                // Only enabled schedules with a NextOccur at or before the local DateTime.Now are
                // run, and a schedule with no NextOccur never fires.
                if (schedule.Enabled
                    && schedule.NextOccur.HasValue
                    && System.DateTime.Now >= schedule.NextOccur
                    )
                {
                    // Cancellation is checked only when a due schedule is reached, not for skipped
                    // ones.
                    if (cancellationToken.IsCancellationRequested) { break; }
                    // ToDictionary throws if two parameters share a Name, which stops the loop
                    // before Complete.
                    var parameters = schedule.Parameters.ToDictionary(p => p.Name, p => (object)p.Value);
                    await messageBotModule.ExecuteCommandAsync(new MessageBotExecuteCommand(schedule.MessageBotUpgradeCode, parameters));
                    schedule.Executed();
                    repository.Update(schedule);
                }
            }
            unitOfWork.Complete();
        }

        public override string ToString()
        {
            return "Agendamento de Bot de Mensagens";
        }
    }
}
