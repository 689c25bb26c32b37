namespace RENLEREN.Core.Objects.Shared.WebHooks
{
    /// <summary>
    /// Handles one web hook call: its headers, query parameters and JSON body.
    /// </summary>
    public interface IWebHookHandler
    {
        Task HandleAsync(IDictionary<string, string> headers, IDictionary<string, string> parameters, string json, CancellationToken cancellationToken);
    }
}
