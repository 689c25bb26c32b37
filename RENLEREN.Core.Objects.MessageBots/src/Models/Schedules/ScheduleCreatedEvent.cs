/*
 * Domain event raised by Schedule.Create with the schedule id, description and bot upgrade code;
 * the id must be positive, so a negative ScheduleId that passes its own nonzero check is rejected
 * here, and both strings must be non-blank.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleCreatedEvent : EventBase
    {
        public ScheduleCreatedEvent(int scheduleId, string description, string messageBotUpgradeCode)
        {
            Guard.Argument(scheduleId, nameof(scheduleId)).Against.Zero().Negative();
            Guard.Argument(description, nameof(description)).Against.NullOrWhiteSpace();
            Guard.Argument(messageBotUpgradeCode, nameof(messageBotUpgradeCode)).Against.NullOrWhiteSpace();

            ScheduleId = scheduleId;
            Description = description;
            MessageBotUpgradeCode = messageBotUpgradeCode;
        }

        public int ScheduleId { get; }

        public string Description { get; }

        public string MessageBotUpgradeCode { get; }
    }
}
