/*
 * Body of a status 200 send response. ZenAPIClient copies it into ZenviaMessageResult and uses the
 * configured channel when Channel is missing.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    public class ZenAPISuccess {

        public string Id { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }
        public string Direction { get; private set; }
        public string Channel { get; private set; }
        public string Timestamp { get; private set; }
    }

}
