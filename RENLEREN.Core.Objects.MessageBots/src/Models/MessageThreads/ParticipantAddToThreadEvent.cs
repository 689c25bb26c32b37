/*
 * Domain event raised by MessageThread.AddParticipant only when a participant is new to the
 * thread; the thread and participant ids must be non-blank, while the alias is stored unchecked
 * and may be null or blank.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class ParticipantAddToThreadEvent : EventBase
    {
        public ParticipantAddToThreadEvent(string threadId, string participantId, string participantAlias)
        {
            Guard.Argument(threadId, nameof(threadId)).Against.NullOrWhiteSpace();
            Guard.Argument(participantId, nameof(participantId)).Against.NullOrWhiteSpace();

            ThreadId = threadId;
            ParticipantId = participantId;
            ParticipantAlias = participantAlias;
        }

        public string ThreadId { get; }

        public string ParticipantId { get; }

        public string ParticipantAlias { get; }
    }
}
