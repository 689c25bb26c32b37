/*
 * Persistence for schedules, with id allocation through NextId. List and Search both take
 * enabledOnly, and Search also narrows the result by a search text.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Repositories {
	public interface IScheduleRepository {
		ScheduleId NextId();
		void Add(Schedule schedule);
		void Update(Schedule schedule);
		void Delete(Schedule schedule);
		Schedule Get(ScheduleId scheduleId);
		IList<Schedule> List(bool enabledOnly);
		IList<Schedule> Search(string searchText, bool enabledOnly);
	}

}
