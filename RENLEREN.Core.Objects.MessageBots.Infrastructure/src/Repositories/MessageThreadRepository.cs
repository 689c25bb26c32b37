/*
 * Stores message threads in three tables (the thread row, its messages and its participants) and
 * loads them back through a joined query. Add and Update each build one multi-statement SQL batch
 * plus numbered parameters, then run it with a single ExecuteNonQuery. The private AddMessage and
 * AddParticipant helpers append to both the shared StringBuilder and the shared command, so the
 * counters keep their parameter names unique. Get and GetArray share GenerateSelectCommand and
 * EnumerateThreads, which folds the joined rows back into one MessageThread per thread id.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Extensions;
using RENLEREN.Extensions.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    /// <summary>
    /// Every command comes from the injected connection context; the class holds no other state
    /// between calls.
    /// </summary>
    internal class MessageThreadRepository : IMessageThreadRepository
    {
        private readonly IConnectionContext connectionContext;

        public MessageThreadRepository(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext ?? throw new ArgumentNullException(nameof(connectionContext));
        }

        /// <inheritdoc />
        public void Add(MessageThread messageThread)
        {
            if (messageThread == null)
                throw new ArgumentNullException(nameof(messageThread));

            var sql = new StringBuilder();
            sql.Append("INSERT INTO messagethreads (")
                .Append(" id, name, lastactivity")
                .Append(") VALUES (")
                .Append(" @threadid, @name, @lastactivity")
                .Append(");");

            // The thread parameters are added before any child inserts because every child INSERT
            // refers to the single @threadid parameter rather than adding its own.
            using (DbCommand cmd = connectionContext.CreateCommand())
            {
                cmd.AddParameter("@threadid", messageThread.Id.Value)
                    .AddParameter("@name", messageThread.Name)
                    .AddParameter("@lastactivity", messageThread.LastActivity, System.Data.DbType.DateTimeOffset);

                // Messages are numbered from zero, giving @m0_messageid, @m1_messageid and so on;
                // an empty Messages collection adds no statements.
                int counter = 0;
                foreach (var msg in messageThread.Messages)
                {
                    AddMessage(cmd, msg, sql, counter++);
                }

                // Restarting at zero is fine here because participant parameters use the "p"
                // prefix, so @p0_alias never clashes with @m0_messageid.
                counter = 0;
                foreach (var participant in messageThread.Participants)
                {
                    AddParticipant(cmd, participant, sql, counter++);
                }

                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <inheritdoc />
        public void Update(MessageThread messageThread)
        {
            // Child rows are replaced rather than merged: both child tables are cleared for the
            // thread, then every current message and participant is inserted again in the same
            // batch.
            var sql = new StringBuilder()
                .AppendLine("DELETE FROM messagethreads_messages WHERE threadid = @threadid;")
                .AppendLine("DELETE FROM messagethreads_participants WHERE threadid = @threadid;")
                .AppendLine("UPDATE messagethreads SET")
                .AppendLine(" name            = @name")
                .AppendLine(" , lastactivity  = @lastactivity")
                .AppendLine("WHERE id = @threadid;");

            using (DbCommand cmd = connectionContext.CreateCommand())
            {
                cmd.AddParameter("@threadid", messageThread.Id.Value)
                    .AddParameter("@name", messageThread.Name)
                    .AddParameter("@lastactivity", messageThread.LastActivity, System.Data.DbType.DateTimeOffset);

                int counter = 0;
                foreach (var msg in messageThread.Messages)
                {
                    AddMessage(cmd, msg, sql, counter++);
                }

                counter = 0;
                foreach (var participant in messageThread.Participants)
                {
                    AddParticipant(cmd, participant, sql, counter++);
                }

                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Appends one INSERT line to the batch and binds its values under counter-based names, so
        /// counter must differ for each message in one command.
        /// </summary>
        private void AddMessage(DbCommand cmd, MessageThreadMessage message, StringBuilder sql, int counter)
        {
            sql.Append("INSERT INTO messagethreads_messages (")
                .Append(" threadid, messageid, entrydate")
                .Append(") VALUES (")
                .Append(string.Format(" @threadid, @m{0}_messageid, @m{1}_entrydate", counter, counter))
                .Append(");")
                .AppendLine();

            cmd.AddParameter(string.Format("@m{0}_messageid", counter), message.MessageId.Value)
                .AddParameter(string.Format("@m{0}_entrydate", counter), message.EntryDate);
        }

        private void AddParticipant(DbCommand cmd, MessageThreadParticipant participant, StringBuilder sql, int counter)
        {
            sql.Append("INSERT INTO messagethreads_participants (")
                .Append(" threadid, participantid, alias, entrydate")
                .Append(") VALUES (")
                .Append(string.Format(" @threadid, @p{0}_participantid, @p{1}_alias, @p{2}_entrydate", counter, counter, counter))
                .Append(");")
                .AppendLine();

            cmd.AddParameter(string.Format("@p{0}_participantid", counter), participant.Id.Value)
                .AddParameter(string.Format("@p{0}_alias", counter), participant.Alias)
                .AddParameter(string.Format("@p{0}_entrydate", counter), participant.EntryDate);
        }

        /// <inheritdoc />
        public MessageThread Get(MessageThreadId id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            // Returns null when no row matches, through FirstOrDefault on an empty sequence.
            using (DbCommand cmd = connectionContext.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = GenerateSelectCommand("id = @Id");

                cmd.AddParameter("@Id", id.Value);

                // The sequence is consumed inside the using blocks because EnumerateThreads is
                // lazy and reads from the reader only when iterated.
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    return EnumerateThreads(reader)
                        .FirstOrDefault();
                }
            }
        }

        /// <inheritdoc />
        public MessageThread[] GetArray(params MessageThreadId[] messageThreadIds)
        {
            // Null or empty input is rejected before any command is created, so the IN list below
            // always has at least one placeholder.
            Guard.Argument(messageThreadIds, nameof(messageThreadIds)).Against.NullOrEmpty(null);

            using (DbCommand cmd = connectionContext.CreateCommand())
            {
                var placeholders = new List<string>();
                // Two ids yield "id IN (@id0, @id1)". An id with no row adds nothing to the
                // result, and an id passed twice still returns that thread once.
                for (int i = 0; i < messageThreadIds.Length; i++)
                {
                    placeholders.Add(string.Format("@id{0}", i));
                    cmd.AddParameter(string.Format("@id{0}", i), messageThreadIds[i].Value);
                }

                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = GenerateSelectCommand(string.Concat("id IN (", string.Join(", ", placeholders), ")"));

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    return EnumerateThreads(reader)
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// A negative limit, which is the default, leaves out the LIMIT clause; the limit counts
        /// joined rows, not threads.
        /// </summary>
        private string GenerateSelectCommand(string where, int limit = -1)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT");
            sql.AppendLine(" t.*");
            sql.AppendLine(" , m.messageid AS m_messageid");
            sql.AppendLine(" , m.entrydate AS m_entrydate");
            sql.AppendLine(" , p.participantid AS p_participantid");
            sql.AppendLine(" , p.alias AS p_alias");
            sql.AppendLine(" , p.entrydate AS p_entrydate");
            sql.AppendLine("FROM messagethreads t");
            // LEFT JOINs keep a thread with no messages or participants, and its child columns
            // come back as NULL. A thread with 2 messages and 3 participants comes back as 2 × 3 =
            // 6 rows.
            sql.AppendLine("LEFT JOIN messagethreads_messages m ON m.threadid = t.id");
            sql.AppendLine("LEFT JOIN messagethreads_participants p ON p.threadid = t.id");

            if (!String.IsNullOrEmpty(where))
            {
                // AppendLine ends the line after WHERE, so the condition starts on a new line of
                // the query.
                sql.AppendLine("WHERE ").Append(where);
            }

            if (limit >= 0)
            {
                sql.AppendLine(string.Format("LIMIT {0}", limit));
            }

            return sql.ToString();
        }

        private IEnumerable<MessageThread> EnumerateThreads(DbDataReader reader)
        {
            // Keyed by thread id so that all the rows of one thread add to the same builder.
            var builders = new Dictionary<string, MessageThreadBuilder>();

            while (reader.Read())
            {
                string id = reader.GetValue<string>("id");
                // Only the first row of a thread sets its id, name and last activity; later rows
                // for that id add only child data.
                if (!builders.TryGetValue(id, out MessageThreadBuilder threadBuilder))
                {
                    threadBuilder = new MessageThreadBuilder();
                    threadBuilder.Id = new MessageThreadId(id);
                    threadBuilder.Name = reader.GetValue<string>("name");
                    threadBuilder.LastActivity = reader.GetValue<DateTime>("lastactivity");

                    builders.Add(id, threadBuilder);
                }

                // The NULL check covers threads with no messages, where the LEFT JOIN gives NULL
                // message columns.
                if (!reader.IsDBNull("m_messageid"))
                {
                    var messageId = new MessageBots.Models.Messages.MessageId(reader.GetValue<Guid>("m_messageid"));
                    // The join repeats each message once per participant, so a message already
                    // added is skipped. In the 2 × 3 case, each message shows up three times but
                    // is kept once.
                    if (!threadBuilder.Messages.Any(m => m.MessageId.Equals(messageId)))
                    {
                        threadBuilder.Messages.Add(new MessageThreadMessage(
                            messageId: messageId,
                            entryDate: reader.GetValue<DateTime>("m_entrydate")));
                    }
                }

                if (!reader.IsDBNull("p_participantid"))
                {
                    var participantId = new MessageThreadParticipantId(reader.GetValue<string>("p_participantid"));
                    // Each participant is repeated once per message, and this check keeps one
                    // entry per participant id.
                    if (!threadBuilder.Participants.Any(m => m.Id.Equals(participantId)))
                    {
                        threadBuilder.Participants.Add(new MessageThreadParticipant(
                            id: participantId,
                            alias: reader.GetValue<string>("p_alias"),
                            entryDate: reader.GetValue<DateTime>("p_entrydate")));
                    }
                }
            }

            // Nothing is yielded until the reader is exhausted, because a later row may still add
            // children to any builder. Even Get's FirstOrDefault therefore reads the whole result
            // set.
            foreach (var threadBuilder in builders.Values)
            {
                yield return threadBuilder.Build();
            }
        }
    }
}
