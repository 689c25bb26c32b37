/*
 * Persists message inboxes as single rows of the messageinboxes table: Add inserts, Update
 * overwrites every column but id, and Get and All read rows back through one shared SELECT builder
 * and row mapper. Each write goes through a command from the shared connection context and then
 * reports the inbox to the base repository through OnAdd or OnUpdate, which is reached only after
 * the statement ran without throwing. Reads map each row to a MessageInbox, keeping the last
 * message id and a nullable last run time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Extensions.Data;



namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{

    internal class MessageInboxRepository : RepositoryBase<MessageInbox>, IMessageInboxRepository
    {
        /// <summary>
        /// Supplies every command; the repository holds no connection itself.
        /// </summary>
        private readonly IConnectionContext connectionContext;

        /// <summary>
        /// Erstellt ein neues <c>MessageInboxRepository</c>-Objekt.
        /// </summary>
        /// <param name="connectionContext">Der Kontext der Datenbankverbindung.</param>
        public MessageInboxRepository(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext;
        }



        /// <summary>
        /// Inserts all seven columns in one statement; the caller must supply a new id, as nothing
        /// here checks for an existing row.
        /// </summary>
        public void Add(MessageInbox inbox)
        {
            if (inbox == null) { throw new ArgumentNullException(nameof(inbox)); }

            using (var command = connectionContext.CreateCommand())
            {
                var sql = new StringBuilder()
                    .AppendLine("INSERT INTO messageinboxes (")
                    .AppendLine("    id")
                    .AppendLine("    , displayname")
                    .AppendLine("    , providertype")
                    .AppendLine("    , settings")
                    .AppendLine("    , lastoccur")
                    .AppendLine("    , lastmessageid")
                    .AppendLine("    , error")
                    .AppendLine(" ) VALUES (")
                    .AppendLine("    @id")
                    .AppendLine("    , @displayname")
                    .AppendLine("    , @providertype")
                    .AppendLine("    , @settings")
                    .AppendLine("    , @lastoccur")
                    .AppendLine("    , @lastmessageid")
                    .AppendLine("    , @error")
                    .AppendLine(")");
                command.CommandText = sql.ToString();

                command.AddParameter("@id", inbox.Id.Value);
                command.AddParameter("@displayname", inbox.DisplayName);
                command.AddParameter("@providertype", inbox.ProviderType);
                command.AddParameter("@settings", inbox.Settings);
                command.AddParameter("@lastoccur", inbox.LastOccur, DbType.DateTimeOffset);
                command.AddParameter("@lastmessageid", inbox.LastMessageId);
                command.AddParameter("@error", inbox.Error);

                command.ExecuteNonQuery();
                // Runs only after ExecuteNonQuery returns, so an insert that throws is never
                // reported to the base repository.
                OnAdd(inbox);
            }
        }

        /// <summary>
        /// Overwrites every stored column except id with the inbox's current values; an id with no
        /// row changes nothing, and the affected row count is not checked.
        /// </summary>
        public void Update(MessageInbox inbox)
        {
            if (inbox == null) { throw new ArgumentNullException(nameof(inbox)); }

            using (var command = connectionContext.CreateCommand())
            {
                var sql = new StringBuilder()
                    .AppendLine("UPDATE messageinboxes SET")
                    .AppendLine("    displayname     = @displayname")
                    .AppendLine("    , providertype  = @providertype")
                    .AppendLine("    , settings      = @settings")
                    .AppendLine("    , lastoccur     = @lastoccur")
                    .AppendLine("    , lastmessageid = @lastmessageid")
                    .AppendLine("    , error         = @error")
                    .AppendLine("WHERE id = @id");
                command.CommandText = sql.ToString();

                command.AddParameter("@id", inbox.Id.Value);
                command.AddParameter("@displayname", inbox.DisplayName);
                command.AddParameter("@providertype", inbox.ProviderType);
                command.AddParameter("@settings", inbox.Settings);
                command.AddParameter("@lastoccur", inbox.LastOccur, DbType.DateTimeOffset);
                command.AddParameter("@lastmessageid", inbox.LastMessageId);
                command.AddParameter("@error", inbox.Error);

                command.ExecuteNonQuery();
            }

            // Called after the command is disposed and only when the update did not throw.
            OnUpdate(inbox);
        }

        /// <summary>
        /// Returns the matching inbox or null when none exists; the id is bound as a parameter
        /// rather than written into the where text.
        /// </summary>
        public MessageInbox Get(MessageInboxId inboxId)
        {
            if (inboxId == null) { throw new ArgumentNullException(nameof(inboxId)); }

            using (var command = connectionContext.CreateCommand())
            {
                command.CommandText = GenerateSelectCommand($"id = @id");
                command.AddParameter("@id", inboxId.Value);

                using (var reader = command.ExecuteReader())
                {
                    return Read(reader).SingleOrDefault();
                }
            }
        }

        /// <summary>
        /// ToList materialises every row while the reader is still open, since Read yields lazily;
        /// an empty table gives an empty list.
        /// </summary>
        public IList<MessageInbox> All()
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



        /// <summary>
        /// Callers pass the condition without the WHERE keyword; the fragment becomes part of the
        /// SQL text, so values must go in as command parameters.
        /// </summary>
        private string GenerateSelectCommand(string where = null)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT * FROM messageinboxes");

            if (!string.IsNullOrWhiteSpace(where))
            {
                sql.Append("WHERE ").AppendLine(where);
            }

            return sql.ToString();
        }

        /// <summary>
        /// Yields one inbox per row as the reader advances, so it must be enumerated before the
        /// reader is disposed.
        /// </summary>
        private IEnumerable<MessageInbox> Read(DbDataReader reader)
        {
            while (reader.Read())
            {
                var id = new MessageInboxId(reader.GetValue<string>("id"));
                var displayName = reader.GetValue<string>("displayname");
                var providerType = reader.GetValue<string>("providertype");
                var settings = reader.GetValue<string>("settings");
                var lastMessageId = reader.GetValue<string>("lastmessageid");
                // A null last run time stays null, so a receiver can tell "never run".
                var lastOccur = reader.IsDBNull("lastoccur") ? (DateTime?)null : reader.GetValue<DateTime>("lastoccur");

                yield return new MessageInbox(id, displayName, providerType, settings, lastMessageId, lastOccur, reader.GetValue<string>("error"));
            }
        }

    }
}
