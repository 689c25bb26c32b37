/*
 * Stores Schedule aggregates in two PostgreSQL tables: a main schedules table and a parameters
 * table of name/value rows keyed by scheduleid. Writes build one SQL batch in a StringBuilder, and
 * AddParameter appends one INSERT per parameter to that same batch and command, so the command
 * text is assigned only after all parameters are added. Reads go through GenerateSELECT, which
 * left-joins the two tables, and ReadSchedules, which folds the joined rows back into one Schedule
 * per id. Each public method creates and disposes its own command from the shared connection
 * context. The base class notifications run only after a write command has executed without
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RENLEREN.Extensions.Data;
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
   internal class ScheduleRepository : RepositoryBase<Schedule>, IScheduleRepository
   {
      /// <summary>
      /// Every command comes from this context, and no code here opens or closes a connection.
      /// </summary>
      private readonly IConnectionContext connectionContext;

      public ScheduleRepository(IConnectionContext connectionContext)
      {
         this.connectionContext = connectionContext;
      }

      /// <summary>
      /// Reserves the next id from the sequence so a new Schedule can carry its id before Add,
      /// which writes schedule.Id.Value directly. Convert.ToInt32 throws OverflowException if the
      /// returned value exceeds int.MaxValue.
      /// </summary>
      public ScheduleId NextId()
      {
         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            cmd.CommandText = "SELECT nextval('messagebotschedules_id_seq')";
            return new ScheduleId(Convert.ToInt32(cmd.ExecuteScalar()));
         }
      }

      public void Add(Schedule schedule)
      {
         if (schedule == null) throw new ArgumentNullException(nameof(schedule));

         // The header INSERT comes first in the batch, and the parameter INSERTs appended later
         // reuse the same @scheduleid value.
         StringBuilder sql = new StringBuilder()
            .AppendLine("INSERT INTO messagebotschedules")
            .AppendLine("(")
            .AppendLine("   id")
            .AppendLine("   , description")
            .AppendLine("   , messagebotupgradecode")
            .AppendLine("   , enabled")
            .AppendLine("   , starttime")
            .AppendLine("   , lastoccur")
            .AppendLine("   , repeatkind")
            .AppendLine("   , repeatvalue")
            .AppendLine("   , repeatday")
            .AppendLine("   , repeatdaysofweek")
            .AppendLine(") VALUES (")
            .AppendLine("   @scheduleid")
            .AppendLine("   , @description")
            .AppendLine("   , @messagebotupgradecode")
            .AppendLine("   , @enabled")
            .AppendLine("   , @starttime")
            .AppendLine("   , @lastoccur")
            .AppendLine("   , @repeatkind")
            .AppendLine("   , @repeatvalue")
            .AppendLine("   , @repeatday")
            .AppendLine("   , @repeatdaysofweek")
            .AppendLine(");");

         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            // Bound once and reused by every parameter INSERT that AddParameter appends.
            cmd.AddParameter("@scheduleid", schedule.Id.Value);
            cmd.AddParameter("@description", schedule.Description, size: 150);
            cmd.AddParameter("@messagebotupgradecode", schedule.MessageBotUpgradeCode.Code, size: 38);
            cmd.AddParameter("@enabled", schedule.Enabled);
            cmd.AddParameter("@starttime", schedule.StartTime, DbType.DateTimeOffset);
            cmd.AddParameter("@lastoccur", schedule.LastOccur, DbType.DateTimeOffset);
            // The enum values go through converters that ReadSchedules reverses with FromInt16 and
            // FromString, so both directions must change together.
            cmd.AddParameter("@repeatkind", ScheduleRepeatKindConverter.ToInt16(schedule.RepeatKind));
            cmd.AddParameter("@repeatvalue", schedule.RepeatValue);
            cmd.AddParameter("@repeatday", schedule.RepeatDay);
            cmd.AddParameter("@repeatdaysofweek", ScheduleRepeatWeekDaysConverter.ToString(schedule.RepeatDaysOfWeek), size: 13);

            // Numbers the placeholders so they never clash within one command: three parameters
            // give the @p0_, @p1_ and @p2_ name/value pairs.
            int i = 0;
            foreach (ScheduleParameter param in schedule.Parameters)
            {
               AddParameter(cmd, param, sql, i++);
            }

            // Assigned only after the loop, because AddParameter keeps appending INSERT statements
            // to sql.
            cmd.CommandText = sql.ToString();
            cmd.ExecuteNonQuery();
         }

         // Reached only when ExecuteNonQuery did not throw.
         OnAdd(schedule);
      }

      public void Update(Schedule schedule)
      {
         if (schedule == null) throw new ArgumentNullException(nameof(schedule));

         // Update replaces the whole parameter set: it deletes the stored parameter rows, updates
         // the header, then re-inserts the current parameters through the loop below. A schedule
         // with no parameters ends up with none stored. The DELETE must stay ahead of the appended
         // INSERTs, or it would remove the new rows too.
         StringBuilder sql = new StringBuilder()
            .AppendLine("DELETE FROM messagebotschedules_parameters WHERE scheduleid = @scheduleid;")
            .AppendLine("UPDATE messagebotschedules")
            .AppendLine("SET")
            .AppendLine("   description             = @description")
            .AppendLine("   , messagebotupgradecode = @messagebotupgradecode")
            .AppendLine("   , enabled               = @enabled")
            .AppendLine("   , starttime             = @starttime")
            .AppendLine("   , lastoccur             = @lastoccur")
            .AppendLine("   , repeatkind            = @repeatkind")
            .AppendLine("   , repeatvalue           = @repeatvalue")
            .AppendLine("   , repeatday             = @repeatday")
            .AppendLine("   , repeatdaysofweek      = @repeatdaysofweek")
            .AppendLine("WHERE id = @scheduleid;");

         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            cmd.AddParameter("@scheduleid", schedule.Id.Value);
            cmd.AddParameter("@description", schedule.Description, size: 150);
            cmd.AddParameter("@messagebotupgradecode", schedule.MessageBotUpgradeCode.Code, size: 38);
            cmd.AddParameter("@enabled", schedule.Enabled);
            cmd.AddParameter("@starttime", schedule.StartTime, DbType.DateTimeOffset);
            cmd.AddParameter("@lastoccur", schedule.LastOccur, DbType.DateTimeOffset);
            cmd.AddParameter("@repeatkind", ScheduleRepeatKindConverter.ToInt16(schedule.RepeatKind));
            cmd.AddParameter("@repeatvalue", schedule.RepeatValue);
            cmd.AddParameter("@repeatday", schedule.RepeatDay);
            cmd.AddParameter("@repeatdaysofweek", ScheduleRepeatWeekDaysConverter.ToString(schedule.RepeatDaysOfWeek), size: 13);

            // Numbered the same way as in Add, producing INSERT statements that follow the DELETE
            // and UPDATE in the batch.
            int i = 0;
            foreach (ScheduleParameter param in schedule.Parameters)
            {
               AddParameter(cmd, param, sql, i++);
            }

            cmd.CommandText = sql.ToString();
            cmd.ExecuteNonQuery();
         }

         // Reached only when the batch ran without throwing.
         OnUpdate(schedule);
      }

      public void Delete(Schedule schedule)
      {
         if (schedule == null) throw new ArgumentNullException(nameof(schedule));

         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            cmd.CommandText = $"DELETE FROM messagebotschedules WHERE id = {schedule.Id.Value}";
            cmd.ExecuteNonQuery();
         }

         // OnRemove runs once the command completes, even when no row matched the id, because the
         // affected row count is not checked.
         OnRemove(schedule);
      }

      /// <summary>
      /// Returns null when no row matches. A schedule with several parameters arrives as several
      /// joined rows, which ReadSchedules merges so that SingleOrDefault sees one Schedule.
      /// </summary>
      public Schedule Get(ScheduleId scheduleId)
      {
         if (scheduleId == null) throw new ArgumentNullException(nameof(scheduleId));

         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            cmd.CommandText = GenerateSELECT($"t.id = {scheduleId.Value}");
            using (DbDataReader reader = cmd.ExecuteReader())
            {
               // ReadSchedules is lazy, so SingleOrDefault must run here while the reader is still
               // open.
               return ReadSchedules(reader).SingleOrDefault();
            }
         }
      }

      public IList<Schedule> List(bool enabledOnly)
      {
         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            // "t.enabled" uses the boolean column directly as the WHERE predicate, while null adds
            // no WHERE clause and returns every schedule.
            cmd.CommandText = GenerateSELECT(enabledOnly ? "t.enabled" : null);
            using (DbDataReader reader = cmd.ExecuteReader())
            {
               // ToList forces the lazy read before the reader and command are disposed.
               return ReadSchedules(reader).ToList();
            }
         }
      }

      public IList<Schedule> Search(string searchText, bool enabledOnly)
      {
         using (DbCommand cmd = connectionContext.CreateCommand())
         {
            // ILIKE matches without regard to case against searchText exactly as given, so callers
            // supply their own wildcards. For example, "report" matches only a description equal
            // to it ignoring case, while "%report%" matches any description containing it. The
            // enabled filter is joined to the same clause with AND.
            cmd.CommandText = GenerateSELECT("t.description ILIKE @search " + (enabledOnly ? " AND t.enabled" : ""));
            // searchText is bound as a parameter, not concatenated into the clause.
            cmd.AddParameter("@search", searchText);
            using (DbDataReader reader = cmd.ExecuteReader())
            {
               return ReadSchedules(reader).ToList();
            }
         }
      }

      /// <summary>
      /// Builds the shared SELECT. The LEFT JOIN yields one row per parameter, or a single row with
      /// null p_name and p_value for a schedule without parameters, so header columns repeat and
      /// must be merged by ReadSchedules. The where and orderBy fragments are raw SQL and are
      /// appended only when they are non-empty.
      /// </summary>
      private string GenerateSELECT(string where = null, string orderBy = null)
      {
         StringBuilder sql = new StringBuilder()
            .AppendLine("SELECT t.*, p.name AS p_name, p.value AS p_value")
            .AppendLine("FROM messagebotschedules t")
            .AppendLine("LEFT JOIN messagebotschedules_parameters p ON p.scheduleid = t.id");

         if (!string.IsNullOrEmpty(where)) sql.Append("WHERE ").AppendLine(where);
         if (!string.IsNullOrEmpty(orderBy)) sql.Append("ORDER BY ").AppendLine(orderBy);

         return sql.ToString();
      }

      /// <summary>
      /// Folds joined rows into schedules with a dictionary keyed by id: the first row for an id
      /// fills the header fields, and every row with a non-null p_name adds one parameter. For
      /// example, schedule 7 with parameters a and b arrives as two rows, creates one builder and
      /// yields one Schedule with two parameters. As an iterator, it reads nothing until the caller
      /// enumerates it, and it yields nothing until every row has been read.
      /// </summary>
      private IEnumerable<Schedule> ReadSchedules(DbDataReader reader)
      {
         Dictionary<int, ScheduleBuilder> schedules = new Dictionary<int, ScheduleBuilder>();

         while (reader.Read())
         {
            int id = reader.GetValue<int>("id");
            // Later rows for an id already seen skip the header fields and only contribute their
            // parameter.
            if (!schedules.TryGetValue(id, out ScheduleBuilder builder))
            {
               builder = new ScheduleBuilder()
               {
                  Id = new ScheduleId(id),
                  Description = reader.GetValue<string>("description"),
                  MessageBotUpgradeCode = new UpgradeCode(reader.GetValue<string>("messagebotupgradecode")),
                  Enabled = reader.GetValue<bool>("enabled"),
                  StartTime = reader.GetValue<DateTime>("starttime"),
                  LastOccur = reader.GetValue<DateTime?>("lastoccur"),
                  RepeatKind = ScheduleRepeatKindConverter.FromInt16(reader.GetValue<short>("repeatkind")),
                  RepeatValue = reader.GetValue<short>("repeatvalue"),
                  RepeatDay = reader.GetValue<short>("repeatday"),
                  RepeatDaysOfWeek = ScheduleRepeatWeekDaysConverter.FromString(reader.GetValue<string>("repeatdaysofweek"))
               };
               schedules.Add(id, builder);
            }

            // A null p_name marks the LEFT JOIN row of a schedule without parameters, which must
            // not add an empty parameter.
            if (!reader.IsDBNull("p_name"))
            {
               builder.Parameters.Add(new ScheduleParameter(
                  reader.GetValue<string>("p_name"),
                  reader.GetValue<string>("p_value")));
            }
         }

         // Builds only after the reader is exhausted, so each Schedule gets its complete parameter
         // list.
         foreach (var messageScheduleBuilder in schedules.Values)
         {
            yield return messageScheduleBuilder.Build();
         }
      }

      private void AddParameter(DbCommand cmd, ScheduleParameter parameter, StringBuilder sql, int counter)
      {
         sql.AppendLine("INSERT INTO messagebotschedules_parameters (scheduleid, name, value) ");
         sql.AppendLine($" VALUES (@scheduleid, @p{counter}_name, @p{counter}_value);");

         cmd.AddParameter($"@p{counter}_name", parameter.Name, size: 50);
         cmd.AddParameter($"@p{counter}_value", parameter.Value);
      }
   }
}
