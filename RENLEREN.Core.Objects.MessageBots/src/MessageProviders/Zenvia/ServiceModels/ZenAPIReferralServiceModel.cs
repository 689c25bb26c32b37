/*
 * Holds a referral's headline, body and source details as received.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIReferralServiceModel
    {
        public string Headline { get; set; }

        public string Body { get; set; }

        public ZenAPIReferralSourceServiceModel Source { get; set; }
    }
}
