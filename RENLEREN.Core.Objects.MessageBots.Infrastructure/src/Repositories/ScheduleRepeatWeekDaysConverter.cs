/*
 * Stores ScheduleRepeatWeekDays as comma-separated short numbers and rebuilds it from that text.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
    using System.Linq;

    internal static class ScheduleRepeatWeekDaysConverter
    {
        public static ScheduleRepeatWeekDays FromString(string value)
        {
            // Null or empty text gives an empty object rather than null, whereas ToString maps
            // null to null.
            if (string.IsNullOrEmpty(value))
            {
                return new ScheduleRepeatWeekDays();
            }

            // An empty item, as in "1,,3", makes short.Parse throw.
            return ScheduleRepeatWeekDays.ParseArray(value
                .Split(',')
                .Select(x => short.Parse(x))
                .ToArray());
        }

        public static string ToString(ScheduleRepeatWeekDays value)
        {
            if (value is null)
            {
                return null;
            }

            return string.Join(",", value.ToShortArray());
        }
    }
}
