/*
 * Holds an incoming webhook status event for one message: ID, timestamp, type, subscription,
 * channel, message ID, the status and a contact index. Id has a private setter.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIWebHookMessageStatusServiceModel
    {
        public string Id { get; private set; }

        public DateTime Timestamp { get; set; }

        public string Type { get; set; }

        public string SubscriptionId { get; set; }

        public string Channel { get; set; }

        public string MessageId { get; set; }

        public ZenAPIMessageStatusServiceModel MessageStatus { get; set; }

        public int ContactIndex { get; set; }
    }
}
