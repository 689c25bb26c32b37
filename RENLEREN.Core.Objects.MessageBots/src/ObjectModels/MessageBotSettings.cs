/*
 * Per-bot execution switches, with SingleMessage defaulting to true.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotSettings : ValueObject
    {
        public bool SingleMessage { get; set; } = true;
        public bool UseDbTransaction { get; set; }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return SingleMessage;
        }
    }
}
