/*
 * Carries the details of one executed SQL command as read-only values set once in the constructor:
 * a description, the user, the object display name and upgrade code, the connection id, the SQL
 * text, the elapsed time and the returned records.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.Shared.Events
{
    /// <summary>
    /// Raised after an object ran a SQL command: who ran what, on which connection, how long it took and what it returned.
    /// </summary>
    public class SqlCommandExecutedEvent : EventBase
    {
        public SqlCommandExecutedEvent(
            string description,
            string userName,
            string objectDisplayName,
            UpgradeCode upgradeCode,
            string connectionId,
            string sql,
            TimeSpan elapsed,
            IEnumerable<IDictionary<string, object>> records)
        {
            this.Description = description;
            this.UserName = userName;
            this.ObjectDisplayName = objectDisplayName;
            this.UpgradeCode = upgradeCode;
            this.ConnectionId = connectionId;
            this.Sql = sql;
            this.Elapsed = elapsed;
            // The caller's sequence reference is stored as it is, with no copy, so later changes
            // to a mutable collection show through this property.
            this.Records = records;
        }

        public string Description { get; }

        public string UserName { get; }

        public string ObjectDisplayName { get; }

        public UpgradeCode UpgradeCode { get; }

        public string ConnectionId { get; }

        public string Sql { get; }

        public TimeSpan Elapsed { get; }

        public IEnumerable<IDictionary<string, object>> Records { get; }
    }
}
