/*
 * Posts messages through the module's PostMessageCommand and checks the outcome against the
 * fixture's store. A command for an outbox the fixture has just added stores a message waiting to
 * be sent, with the parsed recipient, subject and body. A command for an id that belongs to no
 * outbox reports Found as false.
 */
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Application
{
    [Collection("module")]
    public class PostMessageTests
    {
        private const string SmtpSettings = "{\"protocol\":\"SMTP\",\"server\":\"127.0.0.1\",\"port\":2525,\"ssl\":false,\"user\":\"Bot <bot@example.org>\",\"pwd\":\"secret\"}";
        private readonly ModuleFixture fixture;

        public PostMessageTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task A_deferred_message_posted_to_a_stored_outbox_is_kept_waiting_with_its_content()
        {
            var outboxId = fixture.AddOutbox("Email", SmtpSettings);

            // The recipient is given in "Name <address>" form, and the assertion below expects
            // only the bare address back.
            var result = await fixture.Module.ExecuteCommandAsync(new PostMessageCommand(outboxId, "Ann <ann@example.org>", "Hello", "Hello Ann", true));

            Assert.True(result.Found);
            var message = fixture.ReadMessage(MessageId.Parse(result.MessageId));
            Assert.Equal("ann@example.org", message.Recipient.Single().Address);
            Assert.Equal("Hello", message.Subject);
            Assert.Equal("Hello Ann", message.Body.Value);
            Assert.Equal(MessageStatus.WaitingSend, message.Status);
            Assert.Equal(outboxId, message.OutboxId.Value);
        }

        [Fact]
        public async Task An_unknown_outbox_is_reported_as_not_found()
        {
            // The outbox id is forty 'f' characters, not one returned by AddOutbox.
            var result = await fixture.Module.ExecuteCommandAsync(new PostMessageCommand(new string('f', 40), "ann@example.org", "Hello", "Hello Ann", true));

            Assert.False(result.Found);
        }
    }
}
