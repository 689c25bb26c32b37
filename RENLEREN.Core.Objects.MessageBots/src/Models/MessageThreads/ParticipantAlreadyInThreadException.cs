/*
 * Exception whose private constructor leaves Create as the only way to build it; Create puts the
 * participant id and thread id into a Portuguese message.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class ParticipantAlreadyInThreadException : InvalidOperationException
    {
        private ParticipantAlreadyInThreadException(string message) : base(message)
        {
        }

        public static ParticipantAlreadyInThreadException Create(string threadId, string participantId)
        {
            return new ParticipantAlreadyInThreadException($"Participante '{participantId}' já faz parte da conversa '{threadId}'.");
        }
    }
}
