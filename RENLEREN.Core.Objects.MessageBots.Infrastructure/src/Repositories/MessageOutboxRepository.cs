/*
 * Persists message outboxes as single rows of the messageoutboxes table, with the same shape as
 * the inbox store but without a last message id. Add and Update write all columns through a
 * command from the shared connection context and then report the outbox to the base repository
 * through OnAdd or OnUpdate. Get and All share one SELECT builder and a lazy row mapper, so both
 * finish reading before the command and reader are disposed. A null last run time is read back as
 * default(DateTime) rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Extensions.Data;



namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{

    internal class MessageOutboxRepository : RepositoryBase<MessageOutbox>, IMessageOutboxRepository
    {
        /// <summary>
        /// Supplies every command; the repository holds no connection itself.
        /// </summary>
        private readonly IConnectionContext connectionContext;

        /// <summary>
        /// Erstellt ein neues <c>MessageOutboxRepository</c>-Objekt.
        /// </summary>
        /// <param name="connectionContext">Der Kontext der Datenbankverbindung.</param>
        public MessageOutboxRepository(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext;
        }



        /// <summary>
        /// Inserts six columns in one statement; nothing here checks whether the id already exists.
        /// </summary>
        public void Add(MessageOutbox outbox)
        {
            if (outbox == null) { throw new ArgumentNullException(nameof(outbox)); }

            using (var command = connectionContext.CreateCommand())
            {
                var sql = new StringBuilder()
                    .AppendLine("INSERT INTO messageoutboxes (")
                    .AppendLine("    id")
                    .AppendLine("    , displayname")
                    .AppendLine("    , providertype")
                    .AppendLine("    , settings")
                    .AppendLine("    , lastoccur")
                    .AppendLine("    , error")
                    .AppendLine(" ) VALUES (")
                    .AppendLine("    @id")
                    .AppendLine("    , @displayname")
                    .AppendLine("    , @providertype")
                    .AppendLine("    , @settings")
                    .AppendLine("    , @lastoccur")
                    .AppendLine("    , @error")
                    .AppendLine(")");
                command.CommandText = sql.ToString();

                command.AddParameter("@id", outbox.Id.Value);
                command.AddParameter("@displayname", outbox.DisplayName);
                command.AddParameter("@providertype", outbox.ProviderType);
                command.AddParameter("@settings", outbox.Settings);
                // lastoccur is bound as DbType.DateTimeOffset on both insert and update, while
                // Read takes it back as a DateTime.
                command.AddParameter("@lastoccur", outbox.LastOccur, DbType.DateTimeOffset);
                command.AddParameter("@error", outbox.Error);

                command.ExecuteNonQuery();
            }

            // Reached only when ExecuteNonQuery did not throw, after the command has been
            // disposed.
            OnAdd(outbox);
        }

        /// <summary>
        /// Rewrites every column except id for the row with the outbox's id; no row count is
        /// checked, so a missing id changes nothing.
        /// </summary>
        public void Update(MessageOutbox outbox)
        {
            if (outbox == null) { throw new ArgumentNullException(nameof(outbox)); }

            using (var command = connectionContext.CreateCommand())
            {
                var sql = new StringBuilder()
                    .AppendLine("UPDATE messageoutboxes SET")
                    .AppendLine("    displayname  = @displayname")
                    .AppendLine("    , providertype = @providertype")
                    .AppendLine("    , settings     = @settings")
                    .AppendLine("    , lastoccur    = @lastoccur")
                    .AppendLine("    , error        = @error")
                    .AppendLine("WHERE id = @id");
                command.CommandText = sql.ToString();

                command.AddParameter("@id", outbox.Id.Value);
                command.AddParameter("@displayname", outbox.DisplayName);
                command.AddParameter("@providertype", outbox.ProviderType);
                command.AddParameter("@settings", outbox.Settings);
                command.AddParameter("@lastoccur", outbox.LastOccur, DbType.DateTimeOffset);
                command.AddParameter("@error", outbox.Error);

                command.ExecuteNonQuery();
            }

            OnUpdate(outbox);
        }

        /// <summary>
        /// Returns the matching outbox or null; SingleOrDefault consumes the lazy Read while the
        /// reader is still open.
        /// </summary>
        public MessageOutbox Get(MessageOutboxId outboxId)
        {
            if (outboxId == null) { throw new ArgumentNullException(nameof(outboxId)); }

            using (var command = connectionContext.CreateCommand())
            {
                command.CommandText = GenerateSelectCommand($"id = @id");
                command.AddParameter("@id", outboxId.Value);

                using (var reader = command.ExecuteReader())
                {
                    return Read(reader).SingleOrDefault();
                }
            }
        }

        /// <summary>
        /// Materialises all rows with ToList before the reader closes; an empty table gives an
        /// empty list.
        /// </summary>
        public IList<MessageOutbox> All()
        {
            using (var command = connectionContext.CreateCommand())
            {
                command.CommandText = GenerateSelectCommand();

                using (var reader = command.ExecuteReader())
                {
                    return Read(reader).ToList();
                }
            }
        }



        private string GenerateSelectCommand(string where = null)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT * FROM messageoutboxes");

            if (!string.IsNullOrWhiteSpace(where))
            {
                sql.Append("WHERE ").AppendLine(where);
            }

            return sql.ToString();
        }

        /// <summary>
        /// Yields one outbox per row as the reader advances.
        /// </summary>
        private IEnumerable<MessageOutbox> Read(DbDataReader reader)
        {
            while (reader.Read())
            {
                var id = new MessageOutboxId(reader.GetValue<string>("id"));
                var displayName = reader.GetValue<string>("displayname");
                var providerType = reader.GetValue<string>("providertype");
                var settings = reader.GetValue<string>("settings");
                // A null lastoccur becomes default(DateTime), that is DateTime.MinValue, so a
                // never-set time and a stored DateTime.MinValue read back the same.
                var lastOccur = reader.IsDBNull("lastoccur") ? default(DateTime) : reader.GetValue<DateTime>("lastoccur");

                yield return new MessageOutbox(id, displayName, providerType, settings, lastOccur, reader.GetValue<string>("error"));
            }
        }

    }
}
