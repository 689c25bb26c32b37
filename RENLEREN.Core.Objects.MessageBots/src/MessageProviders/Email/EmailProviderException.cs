/*
 * Email provider exception: passes the email provider name to the base constructor with the
 * message and optional inner exception.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailProviderException : MessageProviderException
    {
        public EmailProviderException(string message, Exception inner = null)
            : base(EmailProviderConstants.ProviderName, message, inner)
        {
        }
    }
}
