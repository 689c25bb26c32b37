/*
 * Units a schedule repeats in; None is zero and so is the default.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Schedules {

	public enum ScheduleRepeatKind {
		None,
		Second,
		Minute,
		Hour,
		Day,
		Week,
		Month
	}

}
