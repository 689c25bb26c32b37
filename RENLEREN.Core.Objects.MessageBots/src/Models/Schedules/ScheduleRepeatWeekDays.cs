/*
 * Value object for the week days a weekly schedule repeats on, held as seven flags that default to
 * false. It converts to and from a short array numbered 1 for Sunday to 7 for Saturday, the form
 * Schedule compares against DayOfWeek plus 1, and equality covers all seven flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class ScheduleRepeatWeekDays : ValueObject
    {
        /// <summary>
        /// All flags false, which Schedule treats as no chosen day.
        /// </summary>
        public ScheduleRepeatWeekDays()
        {
        }

        public ScheduleRepeatWeekDays(
            bool sunday, bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday)
        {
            Sunday = sunday;
            Monday = monday;
            Tuesday = tuesday;
            Wednesday = wednesday;
            Thursday = thursday;
            Friday = friday;
            Saturday = saturday;
        }

        public bool Sunday { get; }
        public bool Monday { get; }
        public bool Tuesday { get; }
        public bool Wednesday { get; }
        public bool Thursday { get; }
        public bool Friday { get; }
        public bool Saturday { get; }

        /// <summary>
        /// Example: Monday and Friday set give [2, 6]; no day set gives an empty array.
        /// </summary>
        public short[] ToShortArray()
        {
            var days = new List<short>();

            if (Sunday) days.Add(1);
            if (Monday) days.Add(2);
            if (Tuesday) days.Add(3);
            if (Wednesday) days.Add(4);
            if (Thursday) days.Add(5);
            if (Friday) days.Add(6);
            if (Saturday) days.Add(7);

            return days.ToArray();
        }

        /// <summary>
        /// Inverse of ToShortArray: numbers outside 1 to 7 are ignored and duplicates do not
        /// matter, while a null array makes Enumerable.Contains throw ArgumentNullException.
        /// </summary>
        public static ScheduleRepeatWeekDays ParseArray(short[] values)
        {
            return new ScheduleRepeatWeekDays(
                values.Contains((short)1),
                values.Contains((short)2),
                values.Contains((short)3),
                values.Contains((short)4),
                values.Contains((short)5),
                values.Contains((short)6),
                values.Contains((short)7));
        }

        /// <summary>
        /// Lists the chosen days by their Portuguese names, Sunday first, joined by a comma and
        /// space; with no day chosen it returns an empty string.
        /// </summary>
        public override string ToString()
        {
            var days = new List<string>();

            if (Sunday) days.Add("Domingo");
            if (Monday) days.Add("Segunda-Feira");
            if (Tuesday) days.Add("Terça-Feira");
            if (Wednesday) days.Add("Quarta-Feira");
            if (Thursday) days.Add("Quinta-Feira");
            if (Friday) days.Add("Sexta-Feira");
            if (Saturday) days.Add("Sábado");

            return string.Join(", ", days);
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Sunday;
            yield return Monday;
            yield return Tuesday;
            yield return Wednesday;
            yield return Thursday;
            yield return Friday;
            yield return Saturday;
        }
    }
}
