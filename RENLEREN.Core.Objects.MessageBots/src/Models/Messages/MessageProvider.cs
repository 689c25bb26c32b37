/*
 * Pairs a provider type with its settings text as a value object, and both must be non-blank. Two
 * providers are equal only when type and settings both match, so one type with different settings
 * counts as distinct.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageProvider : ValueObject
    {
        public MessageProvider(string type, string settings)
        {
            Guard.Argument(type, nameof(type)).Against.NullOrWhiteSpace();
            Guard.Argument(settings, nameof(settings)).Against.NullOrWhiteSpace();

            Type = type;
            Settings = settings;
        }

        public string Type { get; }

        public string Settings { get; }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Type;
            yield return Settings;
        }
    }
}
