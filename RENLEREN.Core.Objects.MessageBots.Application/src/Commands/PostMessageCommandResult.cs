/*
 * Result of posting a message: either a found result carrying the new message id, or a not-found
 * result.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class PostMessageCommandResult
    {
        /// <summary>
        /// Used only by NotFound, which leaves MessageId null and Found false.
        /// </summary>
        private PostMessageCommandResult()
        {
        }

        public PostMessageCommandResult(string messageId)
        {
            Guard.Argument(messageId, nameof(messageId)).Against.NullOrWhiteSpace();
            MessageId = messageId;
            Found = true;
        }

        public string MessageId { get; }
        public bool Found { get; }

        public static PostMessageCommandResult NotFound()
        {
            return new PostMessageCommandResult();
        }

        /// <summary>
        /// Returns null for a not-found result, since MessageId is never set there.
        /// </summary>
        public override string ToString()
        {
            return MessageId;
        }
    }
}
