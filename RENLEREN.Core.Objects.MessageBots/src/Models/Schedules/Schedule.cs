/*
 * Aggregate for a scheduled run of a message bot that holds its repeat settings and named
 * parameters and keeps NextOccur current. The constructor rebuilds a schedule from stored state,
 * and Create also marks it enabled with no last run and raises ScheduleCreatedEvent. Each RepeatBy
 * method validates its interval, replaces the whole repeat setting and recomputes NextOccur;
 * Executed records a run at the current time and recomputes it too. UpdateNextOccur derives
 * NextOccur from the last run, or from StartTime before the first run, according to RepeatKind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.Utils;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules
{
    public class Schedule : AggregateRoot
    {
        /// <summary>
        /// Lowest interval for second repeats: RepeatBySeconds rejects smaller values and
        /// UpdateNextOccur raises a smaller stored value up to it.
        /// </summary>
        private const int SECONDS_MIN = 10;
        private readonly List<ScheduleParameter> _parameters = new List<ScheduleParameter>();

        /// <summary>
        /// Repeat values are taken as given without the RepeatBy checks; a null repeatDaysOfWeek
        /// becomes an empty set, and NextOccur is computed last because it reads every repeat field
        /// and LastOccur.
        /// </summary>
        public Schedule(
            ScheduleId id,
            string description,
            UpgradeCode messageBotUpgradeCode,
            bool enabled,
            DateTime startTime,
            DateTime? lastOccur,
            ScheduleRepeatKind repeatKind,
            short repeatValue,
            short repeatDay,
            ScheduleRepeatWeekDays repeatDaysOfWeek,
            IList<ScheduleParameter> parameters)
        {
            Guard.Argument(id, nameof(id)).Against.Null();
            Guard.Argument(description, nameof(description)).Against.NullOrWhiteSpace();
            Guard.Argument(messageBotUpgradeCode, nameof(messageBotUpgradeCode)).Against.Default();
            Guard.Argument(parameters, nameof(parameters)).Against.Null();

            Id = id;
            Description = description;
            MessageBotUpgradeCode = messageBotUpgradeCode;
            Enabled = enabled;
            StartTime = startTime;
            LastOccur = lastOccur;
            RepeatKind = repeatKind;
            RepeatValue = repeatValue;
            RepeatDay = repeatDay;
            RepeatDaysOfWeek = repeatDaysOfWeek ?? new ScheduleRepeatWeekDays();

            if (parameters != null)
            {
                _parameters.AddRange(parameters);

                // Each parameter is linked back to this schedule, which is part of its identity.
                foreach (ScheduleParameter param in _parameters)
                    param.Schedule = this;
            }

            UpdateNextOccur();
        }

        /// <summary>
        /// Enabled is true and LastOccur null, so NextOccur is computed as for a schedule that has
        /// never run.
        /// </summary>
        public static Schedule Create(
            ScheduleId id,
            string description,
            UpgradeCode messageBotUpgradeCode,
            DateTime startTime,
            ScheduleRepeatKind repeatKind,
            short repeatValue,
            short repeatDay,
            ScheduleRepeatWeekDays repeatDaysOfWeek,
            IList<ScheduleParameter> parameters)
        {
            var instance = new Schedule(
                id,
                description,
                messageBotUpgradeCode,
                true,
                startTime,
                null,
                repeatKind,
                repeatValue,
                repeatDay,
                repeatDaysOfWeek,
                parameters);

            instance.AddEvent(new ScheduleCreatedEvent(instance.Id, instance.Description, instance.MessageBotUpgradeCode));

            return instance;
        }

        public ScheduleId Id { get; }

        public string Description { get; }

        public UpgradeCode MessageBotUpgradeCode { get; }

        public bool Enabled { get; }

        public DateTime StartTime { get; }

        public DateTime? LastOccur { get; private set; }

        public ScheduleRepeatKind RepeatKind { get; private set; }

        public short RepeatValue { get; private set; }

        public short RepeatDay { get; private set; }

        public ScheduleRepeatWeekDays RepeatDaysOfWeek { get; private set; }

        public IReadOnlyCollection<ScheduleParameter> Parameters => _parameters;

        public DateTime? NextOccur { get; private set; }

        /// <summary>
        /// Each RepeatBy method clears the RepeatDay and week days its kind does not use, so no
        /// setting from an earlier kind carries over.
        /// </summary>
        public void RepeatBySeconds(short seconds)
        {
            if (seconds < SECONDS_MIN)
                throw ScheduleException.InvalidRepeat_InvalidInterval(seconds);

            RepeatKind = ScheduleRepeatKind.Second;
            RepeatValue = seconds;
            RepeatDay = 0;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays();

            UpdateNextOccur();
        }

        public void RepeatByMinute(short minutes)
        {
            if (minutes <= 0)
                throw ScheduleException.InvalidRepeat_InvalidInterval(minutes);

            RepeatKind = ScheduleRepeatKind.Minute;
            RepeatValue = minutes;
            RepeatDay = 0;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays();

            UpdateNextOccur();
        }

        public void RepeatByHour(short hours)
        {
            if (hours <= 0)
                throw ScheduleException.InvalidRepeat_InvalidInterval(hours);

            RepeatKind = ScheduleRepeatKind.Hour;
            RepeatValue = hours;
            RepeatDay = 0;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays();

            UpdateNextOccur();
        }

        public void RepeatByDay(short days)
        {
            if (days <= 0)
                throw ScheduleException.InvalidRepeat_InvalidInterval(days);

            RepeatKind = ScheduleRepeatKind.Day;
            RepeatValue = days;
            RepeatDay = 0;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays();

            UpdateNextOccur();
        }

        public void RepeatByWeek(
            short weeks,
            bool sunday = false,
            bool monday = false,
            bool tuesday = false,
            bool wednesday = false,
            bool thursday = false,
            bool friday = false,
            bool saturday = false)
        {
            if (weeks <= 0)
                throw ScheduleException.InvalidRepeat_InvalidInterval(weeks);

            RepeatKind = ScheduleRepeatKind.Week;
            RepeatValue = weeks;
            RepeatDay = 0;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays(sunday, monday, tuesday, wednesday, thursday, friday, saturday);

            UpdateNextOccur();
        }

        /// <summary>
        /// monthDay 0 is accepted and means no fixed day, so the next date keeps the reference's
        /// day of month; 1 to 31 fix the day, clamped to the month's length when computing.
        /// </summary>
        public void RepeatByMonth(short months, short monthDay)
        {
            if (months <= 0)
                throw ScheduleException.InvalidRepeat_InvalidInterval(months);

            if (monthDay < 0 || monthDay > 31)
                throw ScheduleException.InvalidRepeat_InvalidMonthDay(monthDay);

            RepeatKind = ScheduleRepeatKind.Month;
            RepeatValue = months;
            RepeatDay = monthDay;
            RepeatDaysOfWeek = new ScheduleRepeatWeekDays();

            UpdateNextOccur();
        }

        public void SetParameter(string name)
        {
            SetParameter(name, null);
        }

        /// <summary>
        /// Replaces a parameter with the same name, compared ignoring case, at its current
        /// position, and inserts a new name at the front; the stored name takes the casing given
        /// here.
        /// </summary>
        public void SetParameter(string name, string value)
        {
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            int index = _parameters.FindIndex(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));

            if (index == -1)
                index = 0;
            else
                _parameters.RemoveAt(index);

            var parameter = new ScheduleParameter(name, value) { Schedule = this };

            _parameters.Insert(index, parameter);
        }

        /// <summary>
        /// Call after each run: LastOccur becomes the current time, so the next date counts from
        /// the actual run, not from the planned NextOccur.
        /// </summary>
        public void Executed()
        {
            LastOccur = DateTime.Now;
            UpdateNextOccur();
        }

        private void UpdateNextOccur()
        {
            // Without repetition the schedule runs once: after a run NextOccur is cleared; before
            // it, NextOccur is set from StartTime and the current time via
            // DateTimeUtilities.MaxDate, and an already set value is kept.
            if (RepeatKind == ScheduleRepeatKind.None)
            {
                if (LastOccur != null)
                    NextOccur = null;
                else if (NextOccur == null)
                    NextOccur = DateTimeUtilities.MaxDate(StartTime, DateTime.Now);
                return;
            }

            var refDate = LastOccur ?? StartTime;

            DateTime nextOccur;

            // Before the first run, interval kinds, weeks with no chosen day and months with no
            // fixed day run one second after StartTime, e.g. StartTime 08:00:00 gives 08:00:01,
            // which also passes the strictly-later check below.
            if (LastOccur == null && (RepeatKind == ScheduleRepeatKind.Second
                || RepeatKind == ScheduleRepeatKind.Minute
                || RepeatKind == ScheduleRepeatKind.Hour
                || RepeatKind == ScheduleRepeatKind.Day
                || (RepeatKind == ScheduleRepeatKind.Week && !IsDaysOfWeekSpecified())
                || (RepeatKind == ScheduleRepeatKind.Month && RepeatDay <= 0)))
            {
                nextOccur = refDate.AddSeconds(1);
            }
            else
            {
                switch (RepeatKind)
                {
                    case ScheduleRepeatKind.Second:
                        // After a run the interval is RepeatValue but never under SECONDS_MIN: a
                        // stored value of 5 adds 10 seconds.
                        nextOccur = LastOccur == null ? refDate : refDate.AddSeconds(RepeatValue < SECONDS_MIN ? SECONDS_MIN : RepeatValue);
                        break;

                    case ScheduleRepeatKind.Minute:
                        nextOccur = refDate.AddMinutes(RepeatValue);
                        break;

                    case ScheduleRepeatKind.Hour:
                        nextOccur = refDate.AddHours(RepeatValue);
                        break;

                    case ScheduleRepeatKind.Day:
                        nextOccur = refDate.AddDays(RepeatValue);
                        break;

                    case ScheduleRepeatKind.Week:
                        // With week days chosen, the next date is the next chosen day of the
                        // reference's week (Sunday to Saturday); after its last chosen day, the
                        // first chosen day of the week RepeatValue weeks on.
                        if (IsDaysOfWeekSpecified())
                        {
                            var chosenDays = RepeatDaysOfWeek.ToShortArray();

                            // Always advances at least one day; on reaching a Sunday the weeks in
                            // between are skipped.
                            nextOccur = refDate;
                            // Example with RepeatValue 2, Monday and Thursday chosen and a
                            // Thursday reference: Friday, Saturday, then Sunday jumps seven days,
                            // and the Monday after matches, 11 days on. DayOfWeek plus 1 gives the
                            // 1 (Sunday) to 7 (Saturday) numbering of ToShortArray.
                            do
                            {
                                nextOccur = nextOccur.AddDays(1);

                                if (nextOccur.DayOfWeek == DayOfWeek.Sunday)
                                    nextOccur = nextOccur.AddDays(7 * (RepeatValue - 1));
                            }
                            while (!chosenDays.Contains((short)((int)nextOccur.DayOfWeek + 1)));
                        }
                        else
                        {
                            // Without chosen days the step is whole weeks from the reference, e.g.
                            // RepeatValue 2 adds 14 days.
                            nextOccur = refDate.AddDays(RepeatValue * 7);
                        }
                        break;

                    case ScheduleRepeatKind.Month:
                        // Example: RepeatDay 31, reference 15 Jan, one month gives 15 Feb; clamped
                        // to 28 days, minus 15 days plus 28 gives 28 Feb. Before the first run, a
                        // month day still to come in the start month is taken in that month.
                        var dueInStartMonth = LastOccur == null && Math.Min(RepeatDay, DateTime.DaysInMonth(refDate.Year, refDate.Month)) > refDate.Day;
                        nextOccur = refDate.AddMonths(dueInStartMonth ? 0 : RepeatValue);

                        // First-run example: StartTime 10 Jan with RepeatDay 20 is due in January,
                        // so AddMonths(0) keeps 10 Jan and the day is then set to give 20 Jan.
                        if (RepeatDay > 0)
                        {
                            int monthDay = Math.Min(RepeatDay, DateTime.DaysInMonth(nextOccur.Year, nextOccur.Month));

                            // Stepping back Day days lands on the last day of the previous month,
                            // and adding monthDay then gives that day in the target month, keeping
                            // the reference's time of day.
                            nextOccur = nextOccur.AddDays(nextOccur.Day * -1).AddDays(monthDay);
                        }
                        break;

                    default:
                        throw new NotImplementedException($"Not implemented {nameof(RepeatKind)}: {RepeatKind}");
                }
            }

            // NextOccur must be strictly later than its reference; a result on or before it throws
            // InvalidOperationException.
            if (nextOccur <= refDate)
                throw new InvalidOperationException("The next occur time cannot be negative.");

            NextOccur = nextOccur;
        }

        /// <summary>
        /// True when at least one day is set; a null RepeatDaysOfWeek counts as none, so week
        /// repeats then fall back to whole-week steps.
        /// </summary>
        private bool IsDaysOfWeekSpecified()
        {
            return RepeatDaysOfWeek != null
                && (RepeatDaysOfWeek.Sunday
                    || RepeatDaysOfWeek.Monday
                    || RepeatDaysOfWeek.Tuesday
                    || RepeatDaysOfWeek.Wednesday
                    || RepeatDaysOfWeek.Thursday
                    || RepeatDaysOfWeek.Friday
                    || RepeatDaysOfWeek.Saturday);
        }

        /// <summary>
        /// Removes every parameter, including those the factory created from the bot's parameter
        /// list.
        /// </summary>
        public void ClearParameters()
        {
            _parameters.Clear();
        }

        /// <summary>
        /// Looks up by name ignoring case and returns null when none matches.
        /// </summary>
        public ScheduleParameter FindParameter(string name)
        {
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            return _parameters.Find(p => p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Two schedules are equal when their Id is equal.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }
    }
}
