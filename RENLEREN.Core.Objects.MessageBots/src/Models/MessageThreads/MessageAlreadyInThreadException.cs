/*
 * Exception thrown by MessageThread.AddMessage when the message id is already in the thread; the
 * private constructor leaves Create, which puts both ids in a Portuguese message, as the only
 * source.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageAlreadyInThreadException : InvalidOperationException
    {
        private MessageAlreadyInThreadException(string message) : base(message)
        {
        }

        public static MessageAlreadyInThreadException Create(string threadId, Guid messageId)
        {
            return new MessageAlreadyInThreadException($"Mensagem '{messageId}' já faz parte da conversa '{threadId}'.");
        }
    }
}
