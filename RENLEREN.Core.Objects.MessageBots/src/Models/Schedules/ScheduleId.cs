/*
 * Value object wrapping an int schedule id that must be nonzero; negative values pass here,
 * equality compares Value, and it converts implicitly to int, which Schedule.Create relies on for
 * ScheduleCreatedEvent.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleId : ValueObject
    {
        public ScheduleId(int value)
        {
            Guard.Argument(value, nameof(value)).Against.Zero();

            Value = value;
        }

        public int Value { get; }

        public static implicit operator int(ScheduleId t)
        {
            return t.Value;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
