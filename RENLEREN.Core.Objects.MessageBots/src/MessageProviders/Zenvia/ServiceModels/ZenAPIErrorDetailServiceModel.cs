namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// Detail of an error answered by the gateway.
    /// </summary>
    public class ZenAPIErrorDetailServiceModel
    {
    }
}
