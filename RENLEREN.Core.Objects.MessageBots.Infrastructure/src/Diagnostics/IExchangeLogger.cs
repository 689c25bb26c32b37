using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics
{
    /// <summary>
    /// Writes exchange logs for MessageBot services with the user and session that caused them.
    /// </summary>
    public interface IExchangeLogger
    {
        /// <summary>
        /// Logs a debug information.
        /// </summary>
        /// <param name="description">Log description.</param>
        /// <param name="content">Tex content to log.</param>
        /// <param name="username">Username that caused the log in the system.</param>
        /// <param name="sessionId">Session ID that caused the log in the system.</param>
        Task DebugAsync(string description, string content, string username, long? sessionId);

        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="description">Log description.</param>
        /// <param name="content">Tex content to log.</param>
        /// <param name="username">Username that caused the log in the system.</param>
        /// <param name="sessionId">Session ID that caused the log in the system.</param>
        Task ErrorAsync(string description, string content, string username, long? sessionId);
    }
}
