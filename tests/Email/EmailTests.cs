/*
 * Runs the module's mail commands end to end against local SMTP, IMAP and POP3 servers and the
 * database of the shared module fixture. Messages, attachments and inboxes are written straight
 * through the unit of work and the blob manager, a command is executed through the module, and the
 * outcome is read back from the repositories and, for sent mail, fetched from the server over
 * IMAP. Replies are written with MimeKit and sent over SMTP with MailKit, quoting the sent
 * message's id so that receiving can tie them to it. Inboxes are deleted after each test that adds
 * them, because every receive run reads every stored inbox.
 */
using System.Data.Common;
using FolderAccess = MailKit.FolderAccess;
using MailKit.Net.Imap;
using MailKit.Net.Smtp;
using MailKit.Search;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Extensions.Data;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Email
{
    /// <summary>
    /// Sending, receiving and threading e-mail against the mail servers of tests/mail/start.sh:
    /// SMTP on 127.0.0.1:2525, IMAP on 1143 and POP3 on 1110, any user with the password "secret".
    /// </summary>
    [Collection("module")]
    public class EmailTests
    {
        /// <summary>
        /// Outbox and inbox settings are JSON with protocol, server, port, ssl flag, user and
        /// password; each variant with a wrong password differs only in that field, to provoke a
        /// refused login.
        /// </summary>
        private const string Smtp = "{\"protocol\":\"SMTP\",\"server\":\"127.0.0.1\",\"port\":2525,\"ssl\":false,\"user\":\"Bot <bot@example.org>\",\"pwd\":\"secret\"}";
        private const string SmtpWrongPassword = "{\"protocol\":\"SMTP\",\"server\":\"127.0.0.1\",\"port\":2525,\"ssl\":false,\"user\":\"Bot <bot@example.org>\",\"pwd\":\"wrong\"}";
        private const string Imap = "{\"protocol\":\"IMAP\",\"server\":\"127.0.0.1\",\"port\":1143,\"ssl\":false,\"user\":\"bot@example.org\",\"pwd\":\"secret\"}";
        private const string ImapWrongPassword = "{\"protocol\":\"IMAP\",\"server\":\"127.0.0.1\",\"port\":1143,\"ssl\":false,\"user\":\"bot@example.org\",\"pwd\":\"wrong\"}";
        private const string Pop = "{\"protocol\":\"POP\",\"server\":\"127.0.0.1\",\"port\":1110,\"ssl\":false,\"user\":\"bot@example.org\",\"pwd\":\"secret\"}";
        private readonly ModuleFixture fixture;

        public EmailTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task Deferred_messages_go_out_over_smtp_with_their_attachment_and_a_refused_login_is_stored_as_the_error()
        {
            var outboxId = fixture.AddOutbox("Email", Smtp);
            var badOutboxId = fixture.AddOutbox("Email", SmtpWrongPassword);
            // Bytes shaped like a small PDF file; the test later decodes the delivered attachment
            // and compares it byte for byte.
            var content = System.Text.Encoding.UTF8.GetBytes("%PDF-1.4\n% the report\n");
            var report = Attach(content, "report.pdf");
            // The recipient list has a space after the comma, as a mail header writes it.
            var message = Store(Outgoing("Ann <ann@example.org>, Bob <bob@example.org>", "Report", MessageStatus.WaitingSend, null, outboxId, null, report));
            var refused = Store(Outgoing("Dan <dan@example.org>", "Report", MessageStatus.WaitingSend, null, badOutboxId, null));

            // Dispatching one outbox sends the first message; dispatching all outboxes then
            // reaches the outbox with the wrong password as well.
            await fixture.Module.ExecuteCommandAsync(new OutboxDispatchCommand(outboxId));
            await fixture.Module.ExecuteCommandAsync(new OutboxDispatchAllCommand());

            var sent = fixture.ReadMessage(message.Id);
            Assert.Equal(MessageStatus.Sent, sent.Status);
            Assert.Null(fixture.ReadOutbox(outboxId).Error);
            // The provider id stored on sending is the Message-Id header the server delivered, so
            // the mail can be found by it.
            var delivered = await FetchAsync(sent.ProviderId.Value);
            // Aliases are dropped and only the delivered addresses are compared.
            Assert.Equal(new[] { "ann@example.org", "bob@example.org" }, delivered.To.Mailboxes.Select(m => m.Address));
            var attachment = Assert.IsAssignableFrom<MimePart>(Assert.Single(delivered.Attachments));
            Assert.Equal("report.pdf", attachment.FileName);
            using var decoded = new MemoryStream();
            attachment.Content.DecodeTo(decoded);
            Assert.Equal(content, decoded.ToArray());

            var error = fixture.ReadMessage(refused.Id);
            Assert.Equal(MessageStatus.Error, error.Status);
            // 535 is the SMTP reply code for refused authentication; the server's text is stored
            // on both the message and its outbox.
            Assert.Contains("535", error.Error);
            Assert.Contains("535", fixture.ReadOutbox(badOutboxId).Error);
        }

        [Fact]
        public async Task A_message_posted_without_deferring_goes_out_at_once_and_is_threaded_with_its_participants()
        {
            var outboxId = fixture.AddOutbox("Email", Smtp);

            // The last argument false asks for no deferring, so the command sends at once instead
            // of leaving the message waiting for a dispatch.
            var result = await fixture.Module.ExecuteCommandAsync(new PostMessageCommand(outboxId, "Ann <ann@example.org>, Bob <bob@example.org>", "Now", "Sent at once", false));

            var message = fixture.ReadMessage(MessageId.Parse(result.MessageId));
            Assert.Equal(MessageStatus.Sent, message.Status);
            Assert.Equal("Now", (await FetchAsync(message.ProviderId.Value)).Subject);
            var thread = ReadThreadOf(message.Id);
            // The thread holds the sender as well as each recipient; the ids are sorted so that
            // order plays no part.
            Assert.Equal(new[] { "ann@example.org", "bob@example.org", "bot@example.org" }, thread.Participants.Select(p => p.Id.Value).OrderBy(a => a));
        }

        [Fact]
        public async Task Replies_to_sent_messages_are_received_over_imap_and_pop3_with_their_attachments_and_a_refused_login_is_the_inbox_error()
        {
            var imapId = AddInbox(Imap);
            var popId = AddInbox(Pop);
            var refusedId = AddInbox(ImapWrongPassword);
            try
            {
                // Each stored sent message is tied to an inbox through its inbox id and carries a
                // unique provider id for replies to quote.
                var viaImap = Store(Outgoing("Ann <ann@example.org>, Bob <bob@example.org>", "Report", MessageStatus.Sent, NewProviderId(), null, imapId));
                var viaPop = Store(Outgoing("Cid <cid@example.org>", "Report", MessageStatus.Sent, NewProviderId(), null, popId));
                // One still to be sent has no provider id yet.
                Store(Outgoing("Dan <dan@example.org>", "Report", MessageStatus.WaitingSend, null, null, imapId));
                var signed = System.Text.Encoding.UTF8.GetBytes("signed");
                // Only one reply carries an attachment, so the IMAP path is what checks that
                // attachments are stored.
                await ReplyAsync("Ann <ann@example.org>", viaImap.ProviderId.Value, ("signed.txt", signed));
                await ReplyAsync("Cid <cid@example.org>", viaPop.ProviderId.Value);

                await fixture.Module.ExecuteCommandAsync(new InboxReceiveCommand());

                // At this point only the first reply exists for the IMAP inbox, so exactly one
                // received message is expected.
                var fromAnn = Assert.Single(Received(imapId));
                Assert.Equal("ann@example.org", fromAnn.Sender.Address);
                // The reply's In-Reply-To and References headers name the sent message, and that
                // id comes back as the received message's only referenced provider id.
                Assert.Equal(viaImap.ProviderId, fromAnn.ReferencedProviderId.Single());
                var attachment = Assert.Single(fromAnn.Attachments);
                Assert.Equal("signed.txt", attachment.FileName.Value);
                // The attachment's content is stored as a blob and read back through the URI kept
                // on the attachment.
                Assert.Equal(signed, ReadBlob(attachment.FileUri));
                var fromCid = Assert.Single(Received(popId));
                Assert.Equal(viaPop.ProviderId, fromCid.ReferencedProviderId.Single());

                Assert.All(new[] { imapId, popId }.Select(ReadInbox), inbox => Assert.Null(inbox.Error));
                // A successful run records the last message it read on the inbox.
                Assert.All(new[] { imapId, popId }.Select(ReadInbox), inbox => Assert.NotNull(inbox.LastMessageId));
                // The refused login is stored as text on the inbox instead of failing the whole
                // run.
                Assert.Equal("Authentication failed.", ReadInbox(refusedId).Error);

                // A reply that comes just after a run is read by the next, however soon.
                DeleteInboxes(popId, refusedId);
                // This run reads only the IMAP inbox and finds nothing new, so the next reply
                // arrives just after a run.
                await fixture.Module.ExecuteCommandAsync(new InboxReceiveCommand());
                await ReplyAsync("Bob <bob@example.org>", viaImap.ProviderId.Value);
                await fixture.Module.ExecuteCommandAsync(new InboxReceiveCommand());
                // Two received messages means the new reply was read and the first was not taken
                // in a second time.
                Assert.Equal(2, Received(imapId).Count);
                Assert.Null(ReadInbox(imapId).Error);
            }
            finally
            {
                // Every receive reads every stored inbox, so these go once tried.
                DeleteInboxes(imapId, popId, refusedId);
            }
        }

        [Fact]
        public async Task A_sent_message_and_its_reply_stand_in_one_thread_with_all_their_participants()
        {
            // Sent message with no outbox or inbox; only the reply below links to it.
            var sent = Store(Outgoing("Ann <ann@example.org>, Bob <bob@example.org>", "Plan", MessageStatus.Sent, NewProviderId(), null, null));
            // Incoming reply with a carbon copy recipient, referencing the sent message's provider
            // id, so threading must join them and add that recipient.
            var reply = Store(new Message(new MessageId(Guid.NewGuid()), DateTime.Now, MessageDirection.IN,
                MessageAddress.Parse("Ann <ann@example.org>"), MessageAddressCollection.Parse("Bot <bot@example.org>"), MessageAddressCollection.Parse("Cid <cid@example.org>"), null,
                "Re: Plan", MessageBody.FromText("Agreed"), MessageStatus.Delivered, DateTime.Now, MessageSendMode.Undefined, null,
                "Email", null, MessageChannel.Email, new List<MessageAttachment>(), NewProviderId(), new[] { sent.ProviderId }, null, null, null));

            await fixture.Module.ExecuteCommandAsync(new ThreadAllMessagesCommand());

            var thread = ReadThreadOf(sent.Id);
            // The thread takes its name from the first message, not from the "Re:" subject of the
            // reply.
            Assert.Equal("Plan", thread.Name);
            Assert.Equal(new[] { sent.Id, reply.Id }.OrderBy(i => i.Value), thread.Messages.Select(m => m.MessageId).OrderBy(i => i.Value));
            Assert.Equal(new[] { "ann@example.org", "bob@example.org", "bot@example.org", "cid@example.org" }, thread.Participants.Select(p => p.Id.Value).OrderBy(a => a));
        }

        /// <summary>
        /// A fresh id shaped like a Message-Id, so each search over IMAP matches exactly one mail.
        /// </summary>
        private static MessageProviderId NewProviderId() => new MessageProviderId($"{Guid.NewGuid():N}@example.org");

        /// <summary>
        /// An outgoing e-mail from Bot, in the given status, tied to an outbox or an inbox.
        /// </summary>
        private static Message Outgoing(string recipients, string subject, MessageStatus status, MessageProviderId providerId, string outboxId, string inboxId, params MessageAttachment[] attachments)
        {
            // The reply-to, CC and referenced ids stay empty; only one of the outbox and inbox ids
            // is usually given.
            return new Message(new MessageId(Guid.NewGuid()), DateTime.Now, MessageDirection.OUT,
                MessageAddress.Parse("Bot <bot@example.org>"), MessageAddressCollection.Parse(recipients), null, null,
                subject, MessageBody.FromText("See the report."), status, DateTime.Now, MessageSendMode.Deferred, null,
                "Email", null, MessageChannel.Email, attachments.ToList(), providerId, null, null,
                outboxId is null ? null : new MessageOutboxId(outboxId), inboxId is null ? null : new MessageInboxId(inboxId));
        }

        /// <summary>
        /// Commits in a scope of its own, so the message is in the database before any command
        /// runs; it returns the same object so callers can keep its id.
        /// </summary>
        private Message Store(Message message)
        {
            using var scope = fixture.Services.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>();
            unitOfWork.GetRepository<IMessageRepository>().Add(message);
            unitOfWork.Complete();
            return message;
        }

        /// <summary>
        /// Stores the content as a blob, adds a reference carrying the file name, and builds the
        /// attachment URI from that reference; the MIME type is set to PDF whatever the file name.
        /// </summary>
        private MessageAttachment Attach(byte[] content, string fileName)
        {
            using var scope = fixture.Services.CreateScope();
            var blobs = scope.ServiceProvider.GetRequiredService<IBlobManager>();
            var blob = blobs.SetBlob(MimeType.Parse("application/pdf"), content);
            var reference = blobs.CreateBlobReference(blob.Hash, blob.MimeType, fileName);
            return new MessageAttachment(BlobReferenceResourceName.CreateUri(reference, fileName), new AttachmentFileName(fileName), blob.MimeType);
        }

        /// <summary>
        /// Turns an attachment URI back into its blob reference and reads the content; the
        /// assertion fails if the URI does not parse.
        /// </summary>
        private byte[] ReadBlob(Uri uri)
        {
            var name = default(BlobReferenceResourceName);
            Assert.True(BlobReferenceResourceName.TryParse(uri, ref name));
            using var scope = fixture.Services.CreateScope();
            return scope.ServiceProvider.GetRequiredService<IBlobManager>().GetBlobByReference(new BlobReferenceId(name.BlobReferenceId)).Content;
        }

        private string AddInbox(string settings)
        {
            // A 32-character hexadecimal GUID followed by eight zeros, forty characters in all.
            var id = Guid.NewGuid().ToString("N") + "00000000";
            using var scope = fixture.Services.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>();
            unitOfWork.GetRepository<IMessageInboxRepository>().Add(MessageInbox.Create(new MessageInboxId(id), "Test inbox", "Email", settings));
            unitOfWork.Complete();
            return id;
        }

        private void DeleteInboxes(params string[] ids)
        {
            // Deletes by raw SQL; ANY binds the whole string array as one PostgreSQL array
            // parameter, so every id goes in one statement.
            using var command = fixture.Services.GetRequiredService<DbDataSource>().CreateCommand("DELETE FROM core.messageinboxes WHERE id = ANY(@ids)");
            var parameter = command.CreateParameter();
            parameter.ParameterName = "ids";
            parameter.Value = ids;
            command.Parameters.Add(parameter);
            command.ExecuteNonQuery();
        }

        private MessageInbox ReadInbox(string id) => fixture.Read(u => u.GetRepository<IMessageInboxRepository>().Get(new MessageInboxId(id)));

        /// <summary>
        /// Lists incoming messages of one inbox, blocking on the async call because the fixture's
        /// Read takes a synchronous function.
        /// </summary>
        private IList<Message> Received(string inboxId) => fixture.Read(u => u.GetRepository<IMessageRepository>().ListAsync(direction: MessageDirection.IN, inboxId: inboxId).GetAwaiter().GetResult());

        private MessageThread ReadThreadOf(MessageId messageId)
        {
            using var command = fixture.Services.GetRequiredService<DbDataSource>().CreateCommand("SELECT threadid FROM core.messagethreads_messages WHERE messageid = @id");
            // The thread is found through the link table; IsType fails when the message belongs to
            // no thread and the scalar is null.
            var threadId = Assert.IsType<string>(command.AddParameter("id", messageId.Value).ExecuteScalar());
            return fixture.Read(u => u.GetRepository<IMessageThreadRepository>().Get(new MessageThreadId(threadId)));
        }

        /// <summary>
        /// The mail the SMTP server delivered with this Message-Id, read back over IMAP.
        /// </summary>
        private static async Task<MimeMessage> FetchAsync(string messageId)
        {
            // Opens the inbox read-only; Assert.Single fails if no mail or more than one mail
            // carries the id.
            using var client = new ImapClient();
            await client.ConnectAsync("127.0.0.1", 1143, MailKit.Security.SecureSocketOptions.None);
            await client.AuthenticateAsync("bot@example.org", "secret");
            await client.Inbox.OpenAsync(FolderAccess.ReadOnly);
            var uid = Assert.Single(await client.Inbox.SearchAsync(SearchQuery.HeaderContains("Message-Id", messageId)));
            return await client.Inbox.GetMessageAsync(uid);
        }

        /// <summary>
        /// Sends, as the given person, a reply to Bot that quotes the sent message's id.
        /// </summary>
        private static async Task ReplyAsync(string from, string repliedMessageId, params (string Name, byte[] Content)[] files)
        {
            // Sets In-Reply-To and References to the sent message's id, the headers receiving uses
            // to link a reply.
            var reply = new MimeMessage();
            reply.From.Add(MailboxAddress.Parse(from));
            reply.To.Add(MailboxAddress.Parse("Bot <bot@example.org>"));
            reply.Subject = "Re: Report";
            reply.InReplyTo = repliedMessageId;
            reply.References.Add(repliedMessageId);
            var body = new BodyBuilder { TextBody = "Thanks." };
            foreach (var (name, content) in files)
                body.Attachments.Add(name, content);
            reply.Body = body.ToMessageBody();

            using var client = new SmtpClient();
            await client.ConnectAsync("127.0.0.1", 2525, MailKit.Security.SecureSocketOptions.None);
            // Logs in as the reply's own sender address, so each reply is submitted under the
            // person it comes from.
            await client.AuthenticateAsync(reply.From.Mailboxes.Single().Address, "secret");
            await client.SendAsync(reply);
            await client.DisconnectAsync(true);
        }
    }
}
