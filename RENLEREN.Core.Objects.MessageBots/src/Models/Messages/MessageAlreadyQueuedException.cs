/*
 * Exception for an attempt to queue a message that already belongs to a queue. Create is the only
 * way to build it, and it puts both the message id and the current queue id in the text.
 */
using System;
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageAlreadyQueuedException : InvalidOperationException
    {
        private MessageAlreadyQueuedException(string message) : base(message) { }

        public static MessageAlreadyQueuedException Create(string messageId, string currentQueueId)
        {
            var message = $"A mensagem com id '{messageId}' não pode ser enfileirada " +
                          $"porque ela já faz parte da fila de id '{currentQueueId}'.";

            return new MessageAlreadyQueuedException(message);
        }
    }
}
