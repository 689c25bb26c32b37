namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Schedules;

    internal static class ScheduleRepeatKindConverter
    {
        /// <summary>
        /// Codes run 0 = Minutes up to 6 = Years; any unknown code reads as Minutes.
        /// </summary>
        public static ScheduleRepeatKind FromInt16(short value)
        {
            switch (value)
            {
                case 6: return ScheduleRepeatKind.Years;
                case 5: return ScheduleRepeatKind.Quarters;
                case 4: return ScheduleRepeatKind.Months;
                case 3: return ScheduleRepeatKind.Weeks;
                case 2: return ScheduleRepeatKind.Days;
                case 1: return ScheduleRepeatKind.Hours;
                default: return ScheduleRepeatKind.Minutes;
            }
        }

        /// <summary>
        /// Unlisted values are written as 0, the Minutes code.
        /// </summary>
        public static short ToInt16(ScheduleRepeatKind value)
        {
            switch (value)
            {
                case ScheduleRepeatKind.Years: return 6;
                case ScheduleRepeatKind.Quarters: return 5;
                case ScheduleRepeatKind.Months: return 4;
                case ScheduleRepeatKind.Weeks: return 3;
                case ScheduleRepeatKind.Days: return 2;
                case ScheduleRepeatKind.Hours: return 1;
                default: return 0;
            }
        }
    }
}
