/*
 * Stores and loads Message objects in a relational database through commands created from an
 * injected connection context. Each write method builds its SQL text and parameters and runs them
 * as a single command: Add inserts the message row with its attachment rows, and Update first
 * deletes the attachment rows and then writes them again. The read methods pass a WHERE clause to
 * GenerateSelectCommand, which left-joins attachments, and EnumerateMessages then merges the rows
 * into one Message per id. The address normalizer writes normalized sender and recipient columns,
 * and FindLatest compares against those same columns. Add and Update call OnAdd and OnUpdate only
 * after their command has run.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Extensions.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    /// <summary>
    /// Repository for Message aggregates; every database statement goes through commands created
    /// from the connection context.
    /// </summary>
    class MessageRepository : RepositoryBase<Message>, IMessageRepository
    {
        /// <summary>
        /// The only source of commands; each method creates its own command and disposes it when
        /// done.
        /// </summary>
        private readonly IConnectionContext connectionContext;
        /// <summary>
        /// Produces the normalizedsender and normalizedrecipient column values in Add and Update
        /// and the compared values in FindLatest, so one normalizer serves both the write and the
        /// match.
        /// </summary>
        private readonly MessageAddressNormalizer addressNormalizer = new MessageAddressNormalizer();

        /// <summary>
        /// A null connection context fails here rather than at the first database call.
        /// </summary>
        public MessageRepository(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext ?? throw new ArgumentNullException(nameof(connectionContext));
        }


        /// <summary>
        /// Makes the id from a new random Guid without a database round trip, so a caller can know
        /// the id before Add is called.
        /// </summary>
        public MessageId NextId()
        {
            return new MessageId(Guid.NewGuid());
        }

        /// <summary>
        /// Writes the message and all its attachments in one command; a null message throws before
        /// any command is created.
        /// </summary>
        public void Add(Message message)
        {
            if (message is null) throw new ArgumentNullException(nameof(message));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                // The statement is built in a StringBuilder because an INSERT for each attachment
                // is added to it further down.
                var sql = new StringBuilder();
                sql.AppendLine("INSERT INTO messages (")
                .AppendLine(" id")
                .AppendLine(" , creationtime")
                .AppendLine(" , direction")
                .AppendLine(" , sender")
                .AppendLine(" , recipient")
                .AppendLine(" , subject")
                .AppendLine(" , body")
                .AppendLine(" , mimetype")
                .AppendLine(" , bodytext")
                .AppendLine(" , cc")
                .AppendLine(" , bcc")
                .AppendLine(" , status")
                .AppendLine(" , statustime")
                .AppendLine(" , sendmode")
                .AppendLine(" , error")
                .AppendLine(" , providertype")
                .AppendLine(" , providersettings")
                .AppendLine(" , channel")
                .AppendLine(" , providerid")
                .AppendLine(" , refproviderid")
                .AppendLine(" , requestid")
                .AppendLine(" , inboxid")
                .AppendLine(" , outboxid")
                .AppendLine(" , normalizedsender")
                .AppendLine(" , normalizedrecipient")
                .AppendLine(") VALUES (")
                .AppendLine(" @Id")
                .AppendLine(" , @CreationTime")
                .AppendLine(" , @Direction")
                .AppendLine(" , @Sender")
                .AppendLine(" , @Recipient")
                .AppendLine(" , @Subject")
                .AppendLine(" , @Body")
                .AppendLine(" , @MimeType")
                .AppendLine(" , @BodyText")
                .AppendLine(" , @Cc")
                .AppendLine(" , @Bcc")
                .AppendLine(" , @Status")
                .AppendLine(" , @StatusTime")
                .AppendLine(" , @SendMode")
                .AppendLine(" , @Error")
                .AppendLine(" , @ProviderType")
                .AppendLine(" , @ProviderSettings")
                .AppendLine(" , @Channel")
                .AppendLine(" , @ProviderId")
                .AppendLine(" , @RefProviderId")
                .AppendLine(" , @RequestId")
                .AppendLine(" , @InboxId")
                .AppendLine(" , @OutboxId")
                .AppendLine(" , @NormalizedSender")
                .AppendLine(" , @NormalizedRecipient")
                .AppendLine(");");

                // Optional values such as Cc, Bcc, ProviderId, RequestId, InboxId and OutboxId
                // pass null through the null-conditional operator when absent; Status and SendMode
                // are stored as Int16 and Direction as a string through their converters, and
                // ReferencedProviderId becomes a plain string array.
                cmd
                .AddParameter("@Id", message.Id.Value)
                .AddParameter("@CreationTime", message.CreationTime, DbType.DateTimeOffset)
                .AddParameter("@Direction", MessageDirectionConverter.ToString(message.Direction))
                .AddParameter("@Sender", message.Sender.AddressWithAlias)
                .AddParameter("@Recipient", message.Recipient.Value)
                .AddParameter("@Subject", message.Subject)
                .AddParameter("@Body", message.Body.Value)
                .AddParameter("@MimeType", message.Body.MimeType.ToString())
                .AddParameter("@BodyText", message.Body.Text)
                .AddParameter("@Cc", message.Cc?.Value)
                .AddParameter("@Bcc", message.Bcc?.Value)
                .AddParameter("@Status", MessageStatusConverter.ToInt16(message.Status))
                .AddParameter("@StatusTime", message.StatusChangedTime, DbType.DateTimeOffset)
                .AddParameter("@SendMode", MessageSendModeConverter.ToInt16(message.SendMode))
                .AddParameter("@Error", message.Error)
                .AddParameter("@ProviderType", message.ProviderType)
                .AddParameter("@ProviderSettings", message.Settings)
                .AddParameter("@Channel", message.Channel.ToString())
                .AddParameter("@ProviderId", message.ProviderId?.Value)
                .AddParameter("@RefProviderId", message.ReferencedProviderId?.Select(x => x.Value).ToArray())
                .AddParameter("@RequestId", message.RequestId?.Value)
                .AddParameter("@InboxId", message.InboxId?.Value)
                .AddParameter("@OutboxId", message.OutboxId?.Value)
                .AddParameter("@NormalizedSender", addressNormalizer.Normalize(message.Sender))
                .AddParameter("@NormalizedRecipient", addressNormalizer.Normalize(message.Recipient));

                // Counter that gives each attachment its own parameter names, because all
                // attachment inserts share one command.
                var a = 0;
                foreach (var attachment in message.Attachments)
                {
                    // Each insert reuses @Id as the foreign key; with two attachments the command
                    // gets @a0_filename, @a0_fileuri, @a0_mimetype, then @a1_filename, @a1_fileuri
                    // and @a1_mimetype.
                    sql.AppendLine("INSERT INTO messages_attachments (")
                    .AppendLine(" messageid, filename, fileuri, mimetype")
                    .AppendLine(") VALUES (")
                    .AppendLine($" @Id, @a{a}_filename, @a{a}_fileuri, @a{a}_mimetype")
                    .AppendLine(");");
                    cmd
                    .AddParameter($"@a{a}_filename", attachment.FileName?.Value)
                    .AddParameter($"@a{a}_fileuri", attachment.FileUri.ToString())
                    .AddParameter($"@a{a}_mimetype", attachment.MimeType.ToString());
                    a += 1;
                }

                // The command text is set only after the loop because attachment statements were
                // still being appended to the builder until then.
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();
            }

            // Reached only if ExecuteNonQuery did not throw, so OnAdd receives only a message
            // whose command completed.
            this.OnAdd(new[] { message });
        }

        /// <summary>
        /// Removes the message row by id only; the command text names no other table.
        /// </summary>
        public void Delete(Message message)
        {
            if (message is null) throw new ArgumentNullException(nameof(message));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE FROM messages WHERE id = @Id";
                cmd.AddParameter("@Id", message.Id.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Overwrites the stored message with the current state of the object, attachments
        /// included; a null message throws before any command is created.
        /// </summary>
        public void Update(Message message)
        {
            if (message is null) throw new ArgumentNullException(nameof(message));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                // Deleting the attachment rows before the inserts added below leaves the stored
                // attachments equal to message.Attachments; an empty collection leaves the message
                // with none, and running the inserts without the delete would duplicate the rows.
                var sql = new StringBuilder()
                .AppendLine("DELETE FROM messages_attachments WHERE messageid = @Id;")
                .AppendLine("UPDATE messages SET")
                .AppendLine(" creationtime  = @CreationTime")
                .AppendLine(" , direction     = @Direction")
                .AppendLine(" , sender        = @Sender")
                .AppendLine(" , recipient     = @Recipient")
                .AppendLine(" , subject       = @Subject")
                .AppendLine(" , body          = @Body")
                .AppendLine(" , mimetype      = @MimeType")
                .AppendLine(" , bodytext      = @BodyText")
                .AppendLine(" , cc            = @Cc")
                .AppendLine(" , bcc           = @Bcc")
                .AppendLine(" , status        = @Status")
                .AppendLine(" , statustime    = @StatusTime")
                .AppendLine(" , error         = @Error")
                .AppendLine(" , providertype  = @ProviderType")
                .AppendLine(" , providersettings = @ProviderSettings")
                .AppendLine(" , channel       = @Channel")
                .AppendLine(" , providerid    = @ProviderId")
                .AppendLine(" , refproviderid = @RefProviderId")
                .AppendLine(" , requestid     = @RequestId")
                .AppendLine(" , inboxid       = @InboxId")
                .AppendLine(" , outboxid      = @OutboxId")
                .AppendLine(" , normalizedsender    = @NormalizedSender")
                .AppendLine(" , normalizedrecipient = @NormalizedRecipient")
                .AppendLine("WHERE id = @Id;")
                ;

                // Same value conversions as in Add, so reads through EnumerateMessages see both
                // paths write identical formats.
                cmd
                .AddParameter("@Id", message.Id.Value)
                .AddParameter("@Direction", MessageDirectionConverter.ToString(message.Direction))
                .AddParameter("@CreationTime", message.CreationTime, DbType.DateTimeOffset)
                .AddParameter("@Sender", message.Sender.AddressWithAlias)
                .AddParameter("@Recipient", message.Recipient.Value)
                .AddParameter("@Subject", message.Subject)
                .AddParameter("@Body", message.Body.Value)
                .AddParameter("@MimeType", message.Body.MimeType.ToString())
                .AddParameter("@BodyText", message.Body.Text)
                .AddParameter("@Cc", message.Cc?.Value)
                .AddParameter("@Bcc", message.Bcc?.Value)
                .AddParameter("@Status", MessageStatusConverter.ToInt16(message.Status))
                .AddParameter("@StatusTime", message.StatusChangedTime, DbType.DateTimeOffset)
                .AddParameter("@Error", message.Error)
                .AddParameter("@ProviderType", message.ProviderType)
                .AddParameter("@ProviderSettings", message.Settings)
                .AddParameter("@Channel", message.Channel.ToString())
                .AddParameter("@ProviderId", message.ProviderId?.Value)
                .AddParameter("@RefProviderId", message.ReferencedProviderId?.Select(x => x.Value).ToArray())
                .AddParameter("@RequestId", message.RequestId?.Value)
                .AddParameter("@InboxId", message.InboxId?.Value)
                .AddParameter("@OutboxId", message.OutboxId?.Value)
                .AddParameter("@NormalizedSender", addressNormalizer.Normalize(message.Sender))
                .AddParameter("@NormalizedRecipient", addressNormalizer.Normalize(message.Recipient));

                // Same numbering scheme as in Add; the counter restarts at zero for each command.
                var a = 0;
                foreach (var attachment in message.Attachments)
                {
                    sql.AppendLine("INSERT INTO messages_attachments (")
                    .AppendLine(" messageid, filename, fileuri, mimetype")
                    .AppendLine(") VALUES (")
                    .AppendLine($" @Id, @a{a}_filename, @a{a}_fileuri, @a{a}_mimetype")
                    .AppendLine(");");
                    cmd
                    .AddParameter($"@a{a}_filename", attachment.FileName?.Value)
                    .AddParameter($"@a{a}_fileuri", attachment.FileUri.ToString())
                    .AddParameter($"@a{a}_mimetype", attachment.MimeType.ToString());
                    a += 1;
                }

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql.ToString();
                cmd.ExecuteNonQuery();
            }

            // Reached only after the command succeeds, like OnAdd in Add.
            this.OnUpdate(new[] { message });
        }

        /// <summary>
        /// Returns null when no row has the id; a null id throws ArgumentNullException.
        /// </summary>
        public Message Get(MessageId id)
        {
            if (id is null) throw new ArgumentNullException(nameof(id));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = this.GenerateSelectCommand(@where: "id = @Id");
                cmd.AddParameter("@Id", id.Value);
                using (var reader = cmd.ExecuteReader())
                {
                    // SingleOrDefault counts distinct messages, not joined rows, because
                    // EnumerateMessages has already merged the attachment rows; it is called
                    // inside the using so the lazy enumeration reads the reader before it is
                    // disposed.
                    return this.EnumerateMessages(reader)
                        .SingleOrDefault();
                }
            }
        }

        /// <summary>
        /// Looks a message up by the pair of provider type and provider id; a blank type or a null
        /// id throws before any query.
        /// </summary>
        public Message GetByProviderId(
            string providerType,
            MessageProviderId providerId)
        {
            if (string.IsNullOrWhiteSpace(providerType)) throw new ArgumentException($"'{nameof(providerType)}' cannot be null or whitespace.", nameof(providerType));
            if (providerId is null) throw new ArgumentNullException(nameof(providerId));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = this.GenerateSelectCommand(@where: "providertype = @providertype AND providerid = @providerid");
                cmd.AddParameter("@providertype", providerType);
                cmd.AddParameter("@providerid", providerId.Value);
                using (var reader = cmd.ExecuteReader())
                {
                    // If two stored messages share the same provider type and provider id,
                    // SingleOrDefault throws InvalidOperationException instead of picking one.
                    return this.EnumerateMessages(reader)
                        .SingleOrDefault();
                }
            }
        }

        /// <summary>
        /// Checks existence without loading the message or its attachments.
        /// </summary>
        public bool ExistsByProviderId(
            string providerType,
            MessageProviderId providerId)
        {
            if (string.IsNullOrWhiteSpace(providerType)) throw new ArgumentException($"'{nameof(providerType)}' cannot be null or whitespace.", nameof(providerType));
            if (providerId is null) throw new ArgumentNullException(nameof(providerId));

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "SELECT 1 FROM messages WHERE providertype = @providertype AND providerid = @providerid";
                cmd.AddParameter("@providertype", providerType);
                cmd.AddParameter("@providerid", providerId.Value);
                // ExecuteScalar yields null when no row matches, and the DBNull check covers a
                // database NULL, so only a returned row gives true.
                var scalar = cmd.ExecuteScalar();
                return !Convert.IsDBNull(scalar) && scalar != null;
            }
        }

        /// <summary>
        /// Returns the provider ids of the messages that match the filters, read as one aggregated
        /// array instead of as one row per message.
        /// </summary>
        public async Task<IList<MessageProviderId>> ListProviderIdsAsync(
            MessageStatusFilter status = MessageStatusFilter.All,
            MessageDirection? direction = null,
            MessageSendMode? sendMode = null,
            string requestId = null,
            string outboxId = null,
            string inboxId = null,
            bool? archived = null,
            int? limit = null)
        {
            // Each filter that is set adds a condition and, where it needs a value, a parameter;
            // the conditions are joined with AND further down.
            var where = new List<string>();

            using (var cmd = this.connectionContext.CreateCommand())
            {
                if (requestId != null)
                {
                    where.Add("requestid = @requestid");
                    cmd.AddParameter("@requestid", requestId);
                }

                if (outboxId != null)
                {
                    where.Add("outboxid = @outboxid");
                    cmd.AddParameter("@outboxid", outboxId);
                }

                if (inboxId != null)
                {
                    where.Add("inboxid = @inboxid");
                    cmd.AddParameter("@inboxid", inboxId);
                }

                // A true value keeps messages linked to at least one archived thread and false
                // keeps those linked to none; the condition refers to the outer alias m, so the
                // query that uses it must name messages m, and the boolean picks the text so no
                // parameter is added.
                if (archived != null)
                {
                    where.Add($"{(archived.Value ? "" : "NOT ")}EXISTS (SELECT 1 FROM core.messagethreads t JOIN core.messagethreads_messages tm ON tm.threadid = t.id WHERE tm.messageid = m.id AND t.archived)");
                }

                if (direction != null)
                {
                    where.Add("direction = @direction");
                    cmd.AddParameter("@direction", MessageDirectionConverter.ToString(direction.Value));
                }

                if (sendMode != null)
                {
                    where.Add("sendmode = @sendmode");
                    cmd.AddParameter("@sendmode", MessageSendModeConverter.ToInt16(sendMode.Value));
                }

                // The converter's values are written into the SQL text directly; if it gave 1 and
                // 3 the condition would read status IN (1, 3), and an empty array turns the filter
                // into status IS NULL.
                var statusFilter = MessageStatusFilterConverter.ToArray(status);
                if (statusFilter.Length == 0)
                {
                    where.Add($"status IS NULL");
                }
                else
                {
                    where.Add($"status IN ({string.Join(", ", statusFilter)})");
                }

                cmd.CommandType = CommandType.Text;

                // Messages not yet sent have no provider id.
                where.Add("providerid IS NOT NULL");

                // ARRAY_AGG folds the provider ids of the matching messages, up to the limit, into a
                // single scalar array.
                cmd.CommandText = $@"SELECT ARRAY_AGG(m.providerid) FROM (SELECT m.providerid FROM messages m WHERE {string.Join(" AND ", where)}"
                    + (limit.HasValue ? $" LIMIT {limit}" : "") + ") m";

                // ARRAY_AGG over no rows yields NULL, so an empty match reaches the empty list at
                // the end rather than the cast.
                var scalar = await cmd.ExecuteScalarAsync();
                if (!Convert.IsDBNull(scalar) && scalar != null)
                {
                    // The scalar is cast to string[], so the provider driver must return the
                    // aggregated text array as a string array.
                    return ((string[])scalar)
                        .Select(id => new MessageProviderId(id))
                        .ToList();
                }

                return new List<MessageProviderId>();
            }
        }

        /// <summary>
        /// Builds the same filter conditions as ListProviderIdsAsync but loads full messages with
        /// attachments through GenerateSelectCommand.
        /// </summary>
        public async Task<IList<Message>> ListAsync(
            MessageStatusFilter status = MessageStatusFilter.All,
            MessageDirection? direction = null,
            MessageSendMode? sendMode = null,
            string requestId = null,
            string outboxId = null,
            string inboxId = null,
            bool? archived = null,
            int? limit = null)
        {
            var where = new List<string>();

            using (var cmd = this.connectionContext.CreateCommand())
            {
                if (requestId != null)
                {
                    where.Add("requestid = @requestid");
                    cmd.AddParameter("@requestid", requestId);
                }

                if (outboxId != null)
                {
                    where.Add("outboxid = @outboxid");
                    cmd.AddParameter("@outboxid", outboxId);
                }

                if (inboxId != null)
                {
                    where.Add("inboxid = @inboxid");
                    cmd.AddParameter("@inboxid", inboxId);
                }

                if (archived != null)
                {
                    where.Add($"{(archived.Value ? "" : "NOT ")}EXISTS (SELECT 1 FROM core.messagethreads t JOIN core.messagethreads_messages tm ON tm.threadid = t.id WHERE tm.messageid = m.id AND t.archived)");
                }

                if (direction != null)
                {
                    where.Add("direction = @direction");
                    cmd.AddParameter("@direction", MessageDirectionConverter.ToString(direction.Value));
                }

                if (sendMode != null)
                {
                    where.Add("sendmode = @sendmode");
                    cmd.AddParameter("@sendmode", MessageSendModeConverter.ToInt16(sendMode.Value));
                }

                // Every call adds a status condition, so the WHERE text handed to
                // GenerateSelectCommand is never empty.
                var filter = MessageStatusFilterConverter.ToArray(status);
                if (filter.Length == 0)
                {
                    where.Add($"status IS NULL");
                }
                else
                {
                    where.Add($"status IN ({string.Join(", ", filter)})");
                }

                cmd.CommandType = CommandType.Text;
                // With a limit, GenerateSelectCommand applies it to message ids in a subquery, so
                // limit 10 returns up to 10 messages however many attachment rows they have.
                cmd.CommandText = this.GenerateSelectCommand(
                    @where: $"{string.Join(" AND ", where)}"
                    , limit: limit
                );
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    // ToList runs the lazy enumeration while the reader is still open.
                    return this.EnumerateMessages(reader)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Returns the message with the latest status time that matches the filters, or null when
        /// none matches.
        /// </summary>
        public Message FindLatest(
            MessageStatusFilter status = MessageStatusFilter.All,
            string providerType = null,
            MessageDirection? direction = null,
            MessageAddress sender = null,
            MessageAddressCollection recipient = null)
        {
            // The conditions are gathered before the command exists; the parameters are added
            // later under the same if tests, so each condition and its parameter must be added or
            // removed together.
            var where = new List<string>();

            if (providerType != null)
            {
                where.Add("providertype = @providertype");
            }

            if (direction != null)
            {
                where.Add("direction = @direction");
            }

            // Sender and recipient are compared with the normalized columns, not the stored raw
            // addresses, so the value must pass through the same normalizer that Add and Update
            // used.
            if (sender != null)
            {
                where.Add("normalizedsender = @sender");
            }

            if (recipient != null)
            {
                where.Add("normalizedrecipient = @recipient");
            }

            var statusFilter = MessageStatusFilterConverter.ToArray(status);
            if (statusFilter.Length == 0)
            {
                where.Add($"status IS NULL");
            }
            else
            {
                where.Add($"status IN ({string.Join(", ", statusFilter)})");
            }

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // With limit 1 and this order, the subquery picks the single id with the newest
                // statustime, and the outer query returns every attachment row of that one
                // message.
                cmd.CommandText = this.GenerateSelectCommand(
                    @where: string.Join(" AND ", where),
                    orderBy: "m.statustime DESC ",
                    limit: 1
                );

                if (providerType != null)
                {
                    cmd.AddParameter("@providertype", providerType);
                }

                if (direction != null)
                {
                    cmd.AddParameter("@direction", MessageDirectionConverter.ToString(direction.Value));
                }

                if (sender != null)
                {
                    cmd.AddParameter("@sender", this.addressNormalizer.Normalize(sender));
                }

                if (recipient != null)
                {
                    cmd.AddParameter("@recipient", this.addressNormalizer.Normalize(recipient));
                }

                // The filters allow only one message id, so FirstOrDefault takes the single merged
                // message or null.
                using (var reader = cmd.ExecuteReader())
                {
                    return this.EnumerateMessages(reader)
                        .FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Builds the shared SELECT used by every loading method; where and orderBy are raw SQL
        /// fragments written into the text as given.
        /// </summary>
        private string GenerateSelectCommand(
            string where,
            string orderBy = null,
            int? limit = null)

        {
            // With where "status IN (1)", no orderBy and limit 1, the clause becomes m.id IN
            // (SELECT m.id FROM messages m WHERE status IN (1) ORDER BY m.creationtime LIMIT 1).
            if (limit != null)
            {
                // The limit applies to the messages before they are joined with their attachment
                // rows, so a message comes back with all its attachments. The limit is written into
                // the SQL text as a number, not passed as a parameter.
                where = $"m.id IN (SELECT m.id FROM messages m {(string.IsNullOrEmpty(where) ? "" : "WHERE " + where)} ORDER BY {(string.IsNullOrEmpty(orderBy) ? "m.creationtime" : orderBy)} LIMIT {limit})";
            }

            var sql = new StringBuilder();
            sql.AppendLine("SELECT");
            // Attachment columns are aliased with an a_ prefix because the attachment table also
            // has a mimetype column, and EnumerateMessages reads both by name.
            sql.AppendLine(" m.*");
            sql.AppendLine(" , a.filename AS a_filename");
            sql.AppendLine(" , a.fileuri AS a_fileuri");
            sql.AppendLine(" , a.mimetype AS a_mimetype");
            sql.AppendLine("FROM messages m");
            // A LEFT JOIN keeps messages without attachments, which come back as one row with NULL
            // a_ columns.
            sql.AppendLine("LEFT JOIN messages_attachments a ON a.messageid = m.id");

            // An empty or null where yields no WHERE clause, so every message is selected.
            if (!string.IsNullOrEmpty(where))
            {
                sql.Append("WHERE ").AppendLine(where);
            }

            // Without an orderBy the rows are sorted by creation time, the same default the limit
            // subquery uses.
            if (string.IsNullOrEmpty(orderBy))
            {
                sql.AppendLine("ORDER BY m.creationtime");
            }
            else
            {
                sql.Append(" ORDER BY ").Append(orderBy);
            }

            return sql.ToString();
        }

        /// <summary>
        /// Merges the joined rows into messages: a message with three attachments arrives as three
        /// rows with the same id and becomes one Message with three attachments.
        /// </summary>
        private IEnumerable<Message> EnumerateMessages(DbDataReader reader)
        {
            // Builders are keyed by message id, so rows for the same message are merged even when
            // they are not adjacent.
            var builders = new Dictionary<Guid, MessageBuilder>();

            // Every row is read before anything is yielded, because an attachment for any message
            // may appear in any later row; as an iterator, this runs only when the caller
            // enumerates, so the reader must still be open then.
            while (reader.Read())
            {
                var id = reader.GetValue<Guid>("id");
                if (!builders.TryGetValue(id, out MessageBuilder messageBuilder))
                {
                    // Message fields are taken only from the first row seen for an id; later rows
                    // for that id only add attachments.
                    messageBuilder = new MessageBuilder
                    {
                        Id = new MessageId(id),
                        CreationTime = reader.GetValue<DateTime>("creationtime"),
                        Direction = MessageDirectionConverter.FromString(reader.GetValue<string>("direction")),
                        Sender = MessageAddress.Parse(reader.GetValue<string>("sender")),
                        Recipient = MessageAddressCollection.Parse(reader.GetValue<string>("recipient")),
                        Cc = reader["cc"] is string cc ? MessageAddressCollection.Parse(cc) : null,
                        Bcc = reader["bcc"] is string bcc ? MessageAddressCollection.Parse(bcc) : null,
                        Subject = reader.GetValue<string>("subject"),
                        Body = new MessageBody(
                            mimeType: reader.GetValue<string>("mimetype") is string mimeType ? MimeType.Parse(mimeType) : default,
                            value: reader.GetValue<string>("body"),
                            text: reader.GetValue<string>("bodytext")
                        ),
                        Status = MessageStatusConverter.FromInt16(reader.GetValue<short>("status")),
                        StatusChangedTime = reader.GetValue<DateTime>("statustime"),
                        SendMode = MessageSendModeConverter.FromInt16(reader.GetValue<short?>("sendmode")),
                        Error = reader.GetValue<string>("error"),
                        ProviderType = reader.GetValue<string>("providertype"),
                        Settings = reader.GetValue<string>("providersettings"),
                        Channel = MessageChannelConverter.Parse(reader.GetValue<string>("channel")),
                        ProviderId = reader.GetValue<string>("providerid") is string providerId ? new MessageProviderId(providerId) : null,
                        ReferencedProviderId = reader.GetValue<string[]>("refproviderid") is string[] refProviderId ? refProviderId.Select(x => new MessageProviderId(x)).ToArray() : null,
                        RequestId = reader.GetValue<Guid>("requestid") is Guid requestId && requestId != Guid.Empty ? new MessageBotRequestId(requestId) : null,
                        InboxId = reader.GetValue<string>("inboxid") is string inboxId ? new MessageInboxId(inboxId) : null,
                        OutboxId = reader.GetValue<string>("outboxid") is string outboxId ? new MessageOutboxId(outboxId) : null,
                    };
                    // Registering the builder here makes later rows with the same id take the
                    // TryGetValue branch.
                    builders.Add(id, messageBuilder);
                }

                // A NULL a_fileuri marks the row of a message without attachments, which the LEFT
                // JOIN produces, so no attachment is added for it.
                if (!reader.IsDBNull("a_fileuri"))
                {
                    // A NULL attachment mimetype becomes the default MimeType instead of being
                    // parsed.
                    messageBuilder.Attachments.Add(new MessageAttachment(
                        fileUri: new Uri(reader.GetValue<string>("a_fileuri")),
                        fileName: new AttachmentFileName(reader.GetValue<string>("a_filename")),
                        mimeType: !reader.IsDBNull("a_mimetype") ? MimeType.Parse(reader.GetValue<string>("a_mimetype")) : default
                    ));
                }
            }

            // Messages are built only after the reader is exhausted, when every builder holds all
            // its attachments.
            foreach (var messageBuilder in builders.Values)
            {
                yield return messageBuilder.Build();
            }
        }
    }
}
