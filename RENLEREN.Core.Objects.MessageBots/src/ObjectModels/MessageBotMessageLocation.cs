/*
 * Value object for a location sent in a message: a name, an address and coordinates.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotMessageLocation : ValueObject
    {
        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// Coordinates are kept as strings; nothing here parses them or checks their range.
        /// </summary>
        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public override string ToString()
        {
            return Name;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Name;
            yield return Address;
            yield return Latitude;
            yield return Longitude;
        }
    }
}
