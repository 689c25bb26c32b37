/*
 * Translates schedule repeat kinds to and from their stored short codes. The two switches pair the
 * same seven values, so each of those kinds and codes survives a round trip, while anything else
 * falls to Minute and code 0.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Schedules;

    internal static class ScheduleRepeatKindConverter
    {
        /// <summary>
        /// Codes run 0 = Minute up to 4 = Month, 7 = None, 8 = Second; any unknown code reads as Minute.
        /// </summary>
        public static ScheduleRepeatKind FromInt16(short value)
        {
            // Codes 5 and 6, and any negative code, read as Minute, so reading and rewriting such
            // a row stores 0.
            switch (value)
            {
                case 8: return ScheduleRepeatKind.Second;
                case 7: return ScheduleRepeatKind.None;
                case 4: return ScheduleRepeatKind.Month;
                case 3: return ScheduleRepeatKind.Week;
                case 2: return ScheduleRepeatKind.Day;
                case 1: return ScheduleRepeatKind.Hour;
                default: return ScheduleRepeatKind.Minute;
            }
        }

        /// <summary>
        /// Unlisted values are written as 0, the Minute code.
        /// </summary>
        public static short ToInt16(ScheduleRepeatKind value)
        {
            // A kind added to only one of the two switches is read or written as Minute.
            switch (value)
            {
                case ScheduleRepeatKind.Second: return 8;
                case ScheduleRepeatKind.None: return 7;
                case ScheduleRepeatKind.Month: return 4;
                case ScheduleRepeatKind.Week: return 3;
                case ScheduleRepeatKind.Day: return 2;
                case ScheduleRepeatKind.Hour: return 1;
                default: return 0;
            }
        }
    }
}
