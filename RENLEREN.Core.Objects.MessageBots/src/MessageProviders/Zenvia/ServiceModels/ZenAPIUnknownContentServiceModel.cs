namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// Content of a type this module does not know, kept with its raw JSON.
    /// </summary>
    public class ZenAPIUnknownContentServiceModel : IZenviaContent
    {
        public ZenAPIUnknownContentServiceModel(string type, string json)
        {
            Type = type;
            Json = json;
        }

        public string Type { get; }

        public string Json { get; }
    }
}
