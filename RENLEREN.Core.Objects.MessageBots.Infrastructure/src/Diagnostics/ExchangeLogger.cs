/*
 * Writes a diagnostic entry as one row in the logentry table through a parameterised INSERT, on a
 * command created from the injected connection context. Debug and error calls share one path that
 * differs only in the stored type code and the messageid value.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics;
using RENLEREN.Extensions.Data;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics
{
    internal class ExchangeLogger : IExchangeLogger
    {
        /// <summary>
        /// Values are stored in the numeric type column, so Error writes 3 and Debug writes 4.
        /// </summary>
        private enum LogLevel
        {
            Error = 3,
            Debug = 4
        }

        private const string SCHEMA = "wecdb";
        private const string LogSource = "RENLEREN Core";
        private const string LogCategory = "Message Bot";
        private readonly IConnectionContext connectionContext;

        public ExchangeLogger(IConnectionContext connectionContext)
        {
            this.connectionContext = connectionContext ?? throw new ArgumentNullException(nameof(connectionContext));
        }

        public async Task DebugAsync(string description, string content, string username, long? sessionId) =>
            await AddAsync(LogLevel.Debug, description, content, username, sessionId);

        public async Task ErrorAsync(string description, string content, string username, long? sessionId) =>
            await AddAsync(LogLevel.Error, description, content, username, sessionId);


        private async Task AddAsync(LogLevel logLevel, string description, string details, string username,
            long? sessionId)
        {
            // Both public calls pass a defined level, so the first guard holds for them; a null or
            // empty description is refused before any command is created.
            Guard.Argument(logLevel, nameof(logLevel)).Against.Undefined();
            Guard.Argument(description, nameof(description)).Against.NullOrEmpty();

            using DbCommand cmd = connectionContext.CreateCommand();
                
            // Source and category are constants, so every row from this class carries the same
            // pair and only the other columns vary.
            var sql = new StringBuilder();
            sql.AppendLine("INSERT INTO wecdb.logentry");
            sql.AppendLine("(type, source, category, username, worksessionid, description, details, messageid) VALUES ");
            sql.AppendLine("(@type, @source, @category, @username, @worksessionid, @description, @details, @messageid)");
            cmd.CommandText = sql.ToString();

            cmd.AddParameter("@type", (short)logLevel);
            cmd.AddParameter("@source", LogSource);
            cmd.AddParameter("@category", LogCategory);
            cmd.AddParameter("@username", username);
            cmd.AddParameter("@worksessionid", sessionId);
            cmd.AddParameter("@description", description);
            cmd.AddParameter("@details", details);

            // Error rows get a messageid of 1999 as a decimal; debug rows pass null for it.
            if (logLevel == LogLevel.Error)
            {
                cmd.AddParameter("@messageid", 1999m);
            }
                
            else cmd.AddParameter("@messageid", null);

            // The command is disposed when the method ends, after the insert completes.
            await cmd.ExecuteNonQueryAsync();
        }
    }
}
