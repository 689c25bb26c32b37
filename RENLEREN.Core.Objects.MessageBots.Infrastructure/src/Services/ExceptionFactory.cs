/*
 * Builds the InvalidOperationException errors CreateMessage throws for a message with no sender or
 * no addressed recipient, before any connection is made.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    internal static class ExceptionFactory
    {
        public static Exception MessageWithNoSender()
        {
            return new InvalidOperationException("O Remetente não foi informado para o envio da mensagem");
        }

        public static Exception MessageWithNoRecipient()
        {
            return new InvalidOperationException("Nenhum destinatário foi informado para o envio da mensagem");
        }
    }
}
