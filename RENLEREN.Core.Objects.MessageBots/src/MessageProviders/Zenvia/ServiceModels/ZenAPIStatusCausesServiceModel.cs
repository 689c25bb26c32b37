/*
 * Holds one status cause: channel error code, reason and details as strings.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIStatusCausesServiceModel
    {
        public string ChannelErrorCode { get; set; }

        public string Reason { get; set; }

        public string Details { get; set; }
    }
}
