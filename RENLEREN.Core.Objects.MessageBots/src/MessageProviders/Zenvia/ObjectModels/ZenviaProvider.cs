/*
 * Describes a Zenvia account as a value object. Type is fixed to the Zenvia provider name.
 * Channel, API token, sender, recipient and the optional SMS encoding strategy are mutable
 * properties.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels
{
    public class ZenviaProvider :
        ValueObject,
        IMessageProvider
    {
        public string Type => ZenviaProviderConstants.ProviderName;

        public string Channel { get; set; }

        public string APIToken { get; set; }

        public string Sender { get; set; }

        public string Recipient { get; set; }

        public ZenviaSMSEncodingStrategy? SMSEncodingStrategy { get; set; }

        /// <summary>
        /// Yields the component values to the ValueObject base in a fixed order. APIToken and the
        /// nullable SMSEncodingStrategy are included, so two providers that differ only in these
        /// are not alike.
        /// </summary>
        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Type;

            yield return Channel;

            yield return APIToken;

            yield return Sender;

            yield return Recipient;

            yield return SMSEncodingStrategy;
        }
    }
}
