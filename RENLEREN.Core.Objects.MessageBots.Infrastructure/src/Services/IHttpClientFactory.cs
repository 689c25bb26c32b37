using System.Net.Http;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    /// <summary>
    /// Provides HTTP clients configured for MessageBots. 
    /// </summary>
    public interface IHttpClientFactory
    {
        /// <summary>
        /// Creates a new <see cref="HttpClient"/> instance with additional information (session and user name).
        /// </summary>
        HttpClient Create();
    }
}
