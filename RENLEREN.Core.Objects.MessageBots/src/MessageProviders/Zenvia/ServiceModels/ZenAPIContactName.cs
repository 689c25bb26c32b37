namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// Name of a contact card.
    /// </summary>
    public class ZenAPIContactName
    {
        public string FormattedName { get; set; }
    }
}
