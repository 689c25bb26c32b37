/*
 * Holds an incoming webhook message event: ID, timestamp, type, subscription, channel, direction,
 * the message itself and an optional referral. Id has a private setter.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIWebHookMessageServiceModel
    {
        public string Id { get; private set; }

        public DateTime Timestamp { get; set; }

        public string Type { get; set; }

        public string SubscriptionId { get; set; }

        public string Channel { get; set; }

        public string Direction { get; set; }

        public ZenAPIMessageServiceModel Message { get; set; }

        public ZenAPIReferralServiceModel Referral { get; set; }
    }
}
