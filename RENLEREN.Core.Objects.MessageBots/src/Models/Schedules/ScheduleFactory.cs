/*
 * Builds a new Schedule for a message bot with a fresh id from the schedule repository and no
 * repetition, so NextOccur starts from StartTime and the current time.
 */
using System;
using System.Linq;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleFactory
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IObjectStore<MessageBot> store;

        public ScheduleFactory(IObjectsUnitOfWork unitOfWork, IObjectStore<MessageBot> store)
        {
            this.unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
            this.store = store ?? throw new ArgumentNullException(nameof(store));
        }

        public Schedule Create(string description, UpgradeCode upgradeCode, DateTime startTime)
        {
            IScheduleRepository repo = unitOfWork.GetRepository<IScheduleRepository>();

            MessageBot messageBot = store.Get(upgradeCode);

            // One parameter per parameter of the bot found by the upgrade code, each with a null
            // value; SetParameter can then set values by name.
            return Schedule.Create(
                repo.NextId(),
                description,
                upgradeCode,
                startTime,
                ScheduleRepeatKind.None,
                0,
                0,
                new ScheduleRepeatWeekDays(),
                messageBot.Parameters.Select(p => new ScheduleParameter(p.Name, null)).ToList());
        }
    }
}
