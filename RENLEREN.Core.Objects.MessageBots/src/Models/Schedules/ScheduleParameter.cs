/*
 * Named, optionally valued setting of a schedule; the name must be non-blank, and identity
 * combines the owning Schedule and Name, so it depends on the Schedule that Schedule assigns when
 * it adds the parameter.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleParameter : Entity
    {
        public ScheduleParameter(string name, string value)
        {
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            Name = name;
            Value = value;
        }

        public Schedule Schedule { get; internal set; }

        public string Name { get; internal set; }

        public string Value { get; internal set; }

        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Schedule;
            yield return Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
