/*
 * Holds one instant-messaging account as service and user ID.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactIMS
    {
        public string Service { get; set; }

        public string UserId { get; set; }
    }
}
