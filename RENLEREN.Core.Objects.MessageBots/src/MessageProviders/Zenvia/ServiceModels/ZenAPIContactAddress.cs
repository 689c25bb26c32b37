namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// Address of a contact card.
    /// </summary>
    public class ZenAPIContactAddress
    {
    }
}
