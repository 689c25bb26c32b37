/*
 * Stores message bot requests in the objectrequests table and their name/value parameters in
 * objectrequests_parameters, and loads them back. Add sends the request row and every parameter
 * row as one batched command built from a single StringBuilder, with values bound as command
 * parameters. Get runs a left join ordered by request id and parameter sequence, and Read folds
 * the joined rows back into one builder per request id before building the requests. Parameter
 * order survives the round trip through the stored sequence numbers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Extensions.Data;



namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{

    internal class MessageBotRequestRepository : RepositoryBase<MessageBotRequest>, IMessageBotRequestRepository
    {
        /// <summary>
        /// Source of every command; the repository opens no connection of its own, so commands run
        /// on whatever connection this context supplies.
        /// </summary>
        private readonly IConnectionContext connectionContext;

        /// <summary>
        /// Erstellt ein neues <c>MessageBotRequestRepository</c>-Objekt.
        /// </summary>
        /// <param name="connectionContext">Der Kontext der Datenbankverbindung.</param>
        public MessageBotRequestRepository(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext;
        }



        /// <summary>
        /// Writes the request and all its parameters in a single ExecuteNonQuery call; the header
        /// INSERT comes first in the batch and the parameter INSERTs follow it in the same command
        /// text.
        /// </summary>
        public void Add(MessageBotRequest request)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }

            using (var command = connectionContext.CreateCommand())
            {
                var sql = new StringBuilder()
                    .AppendLine("INSERT INTO objectrequests (")
                    .AppendLine("   id")
                    .AppendLine("   , upgradecode")
                    .AppendLine("   , requesttime")
                    .AppendLine("   , username")
                    .AppendLine(" ) VALUES (")
                    .AppendLine("   @id")
                    .AppendLine("   , @upgradecode")
                    .AppendLine("   , @requesttime")
                    .AppendLine("   , @username")
                    .AppendLine(");");

                command.AddParameter("@id", request.Id.Value);
                command.AddParameter("@upgradecode", request.UpgradeCode.Code);
                command.AddParameter("@requesttime", request.RequestTime, DbType.DateTimeOffset);
                command.AddParameter("@username", request.UserName);

                // Each parameter gets placeholder names built from its index and a sequence
                // literal of index plus one; with two parameters the batch binds @p0_id, @p0_name,
                // @p0_value, @p1_id, @p1_name and @p1_value, and stores sequences 1 and 2, which
                // Get later sorts by.
                var index = 0;
                foreach (MessageBotRequestParameter parameter in request.Parameters)
                {
                    sql
                        .AppendLine("INSERT INTO objectrequests_parameters (")
                        .AppendLine("   requestid")
                        .AppendLine("   , name")
                        .AppendLine("   , value")
                        .AppendLine("   , sequence")
                        .AppendLine(" ) VALUES (")
                        .AppendLine($"   @p{index}_id")
                        .AppendLine($"   , @p{index}_name")
                        .AppendLine($"   , @p{index}_value")
                        .AppendLine($"   , {index + 1}")
                        .AppendLine(");");

                    // Every parameter row repeats the request id as its own placeholder value,
                    // which is what the join in GenerateSelectCommand matches on.
                    command.AddParameter($"@p{index}_id", request.Id.Value);
                    command.AddParameter($"@p{index}_name", parameter.Name);
                    command.AddParameter($"@p{index}_value", parameter.Value);

                    ++index;
                }

                command.CommandText = sql.ToString();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the request with the given id, or null when no row matches; SingleOrDefault runs
        /// inside the using blocks because Read is lazy and needs the reader still open.
        /// </summary>
        public MessageBotRequest Get(MessageBotRequestId requestId)
        {
            using (var command = connectionContext.CreateCommand())
            {
                command.CommandText = GenerateSelectCommand($"id = @id");
                command.AddParameter("@id", requestId.Value);

                using (var reader = command.ExecuteReader())
                {
                    return Read(reader).SingleOrDefault();
                }
            }
        }


        /// <summary>
        /// The where fragment is spliced into the SQL text as is, so callers pass a condition with
        /// placeholders and bind the values on the command; ORDER BY r.id, p.sequence keeps each
        /// request's rows together and its parameters in stored order.
        /// </summary>
        private string GenerateSelectCommand(string where = null)
        {
            var sql = new StringBuilder();
            sql.AppendLine("SELECT r.*, p.name AS p_name, p.value AS p_value");
            sql.AppendLine("FROM objectrequests r");
            sql.AppendLine("LEFT JOIN objectrequests_parameters p ON p.requestid = r.id");

            if (!string.IsNullOrWhiteSpace(where))
            {
                sql.Append(" WHERE ").AppendLine(where);
            }

            sql.AppendLine("ORDER BY r.id, p.sequence");

            return sql.ToString();
        }

        /// <summary>
        /// Groups the joined rows by request id. Only the first row of each request fills in the
        /// header fields; every row with a parameter adds it.
        /// </summary>
        private IEnumerable<MessageBotRequest> Read(DbDataReader reader)
        {
            var builders = new Dictionary<Guid, MessageBotRequestBuilder>();

            while (reader.Read())
            {
                var id = reader.GetValue<Guid>("id");

                if (!builders.TryGetValue(id, out var builder))
                {
                    builder = new MessageBotRequestBuilder()
                    {
                        Id = new MessageBotRequestId(id),
                        RequestTime = reader.GetValue<DateTime>("requesttime"),
                        UpgradeCode = new UpgradeCode(reader.GetValue<string>("upgradecode")),
                        UserName = reader.GetValue<string>("username"),
                    };
                    builders.Add(id, builder);
                }

                // A request without parameters comes back as one row with null parameter columns.
                if (!reader.IsDBNull("p_name"))
                    builder.Parameters.Add(new MessageBotRequestParameter(reader.GetValue<string>("p_name"), reader.GetValue<string>("p_value")));
            }

            // Requests are built only after the reader is exhausted, since the rows of one request
            // can span several reads.
            foreach (var builder in builders.Values)
            {
                yield return builder.Build();
            }
        }

    }
}
