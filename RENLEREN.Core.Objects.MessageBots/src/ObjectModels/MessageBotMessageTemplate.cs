/*
 * Value object naming a message template by Id and supplying the field values that fill it.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotMessageTemplate : ValueObject
    {
        public string Id { get; set; }

        /// <summary>
        /// Keys are field names mapped to string values; this type applies no normalisation.
        /// </summary>
        public IDictionary<string, string> Fields { get; set; }

        public override string ToString()
        {
            return Id;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Id;
            yield return Fields;
        }
    }
}
