namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// A message template as the gateway returns it; Text holds {{field}} placeholders.
    /// </summary>
    public class ZenAPITemplate
    {
        public string Text { get; set; }
    }
}
