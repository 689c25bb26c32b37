/*
 * Gathers a schedule's fields, including a parameter list filled in place, in settable properties
 * that can be set one at a time; Build then hands them in order to the Schedule constructor.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.Shared;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders
{
    internal class ScheduleBuilder
    {
        public ScheduleId Id { get; set; }
        public string Description { get; set; }
        public UpgradeCode MessageBotUpgradeCode { get; set; }
        public bool Enabled { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>
        /// LastOccur is nullable and stays null unless set, while StartTime defaults to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? LastOccur { get; set; }
        public ScheduleRepeatKind RepeatKind { get; set; }
        public short RepeatValue { get; set; }
        public short RepeatDay { get; set; }
        public ScheduleRepeatWeekDays RepeatDaysOfWeek { get; set; }
        public IList<ScheduleParameter> Parameters { get; } = new List<ScheduleParameter>();

        public Schedule Build()
        {
            return new Schedule(Id, Description, MessageBotUpgradeCode, Enabled, StartTime, LastOccur, RepeatKind, 
                RepeatValue, RepeatDay, RepeatDaysOfWeek, Parameters);
        }
    }
}
