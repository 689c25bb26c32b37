/*
 * An SmtpClient that, after each message is sent, disposes the content stream of every MimePart
 * among its body parts, releasing the in-memory body and attachment content.
 */
using MailKit;
using MailKit.Net.Smtp;
using MimeKit;
using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    internal class MailKitClientDisposeFix : SmtpClient
    {
        protected override void OnMessageSent(MessageSentEventArgs e)
        {
            base.OnMessageSent(e);

            if (e.Message.BodyParts != null)
            {
                foreach (var attachment in e.Message.BodyParts.OfType<MimePart>())
                {
                    attachment.Content?.Stream.Dispose();
                }
            }
        }
    }
}
