/*
 * These tests run the module end to end against the stub Zenvia API at ApiUrl. Outboxes are stored
 * through the fixture with Zenvia settings JSON, messages are queued with PostMessageCommand, and
 * OutboxDispatchCommand sends them. Webhooks enter through WebHookHandleCommand under the provider
 * name "zenvia". Results are read back through repositories in fresh scopes, so each assertion
 * sees what was committed. All classes share the fixture's database and configuration, so the
 * diagnostics test resets its flag in a finally block.
 */
using System.Data.Common;
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Caching;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Zenvia
{
    /// <summary>
    /// Sending, webhooks, templates and the exchange log against the Zenvia API replacement
    /// (stubs/ZenviaApi, started by tests/Zenvia/start.sh), at ZENVIA_API_URL or its usual address.
    /// </summary>
    [Collection("module")]
    public class ZenviaTests
    {
        private const string Token = "zenvia-test-token";
        private const string TemplateId = "6b1f0c4e-2d3a-4f5b-9c7d-8e9f0a1b2c3d";
        /// <summary>
        /// The address falls back to the local default when the variable is unset.
        /// </summary>
        private static readonly string ApiUrl = Environment.GetEnvironmentVariable("ZENVIA_API_URL") ?? "http://127.0.0.1:5090/v2";
        private readonly ModuleFixture fixture;

        public ZenviaTests(ModuleFixture fixture)
        {
            this.fixture = fixture;
            // The resolved value is written back to the environment, so code that reads
            // ZENVIA_API_URL sees the same base as these tests even when the variable was never
            // set.
            Environment.SetEnvironmentVariable("ZENVIA_API_URL", ApiUrl);
        }

        [Fact]
        public async Task Deferred_messages_are_sent_with_the_api_ids_and_a_refused_token_is_stored_as_the_api_error()
        {
            var outboxId = AddOutbox(Token);
            // The stub accepts only Token, so the outbox with "wrong-token" has its send refused.
            var badOutboxId = AddOutbox("wrong-token");
            var first = await PostAsync(outboxId, "5511999990001");
            var second = await PostAsync(outboxId, "5511999990002");
            var refused = await PostAsync(badOutboxId, "5511999990003");

            // Dispatching processes the messages queued on each outbox; nothing reaches the API
            // before this call.
            await fixture.Module.ExecuteCommandAsync(new OutboxDispatchCommand(outboxId));
            await fixture.Module.ExecuteCommandAsync(new OutboxDispatchCommand(badOutboxId));

            var sent = new[] { first, second }.Select(fixture.ReadMessage).ToList();
            Assert.All(sent, m => Assert.Equal(MessageStatus.Sent, m.Status));
            // The provider id stored on each sent message is the id the API returned, and it must
            // parse as a GUID.
            Assert.All(sent, m => Assert.True(Guid.TryParse(m.ProviderId?.Value, out _)));
            // Two sends must give two distinct provider ids, so the ids come from separate API
            // answers.
            Assert.NotEqual(sent[0].ProviderId, sent[1].ProviderId);
            Assert.Null(fixture.ReadOutbox(outboxId).Error);
            var error = fixture.ReadMessage(refused);
            Assert.Equal(MessageStatus.Error, error.Status);
            // The refused send stores the API's error text on the message, and that text names
            // AUTHENTICATION_ERROR.
            Assert.Contains("AUTHENTICATION_ERROR", error.Error);
            // The same error text is also recorded on the outbox, while the accepted outbox above
            // keeps a null error.
            Assert.Equal(error.Error, fixture.ReadOutbox(badOutboxId).Error);
        }

        [Fact]
        public async Task Status_webhooks_mark_a_sent_message_delivered_then_read()
        {
            var outboxId = AddOutbox(Token);
            var messageId = await PostAsync(outboxId, "5511999990001");
            await fixture.Module.ExecuteCommandAsync(new OutboxDispatchCommand(outboxId));
            // This provider id is the only link from a status webhook back to the stored message.
            var providerId = fixture.ReadMessage(messageId).ProviderId.Value;

            await WebHookAsync("message_status", $"{{\"id\":\"s1\",\"type\":\"MESSAGE_STATUS\",\"channel\":\"whatsapp\",\"messageId\":\"{providerId}\",\"timestamp\":\"2024-05-02T10:00:00\",\"messageStatus\":{{\"code\":\"DELIVERED\",\"timestamp\":\"2024-05-02T10:00:00\"}}}}");
            Assert.Equal(MessageStatus.Delivered, fixture.ReadMessage(messageId).Status);

            // A later READ event for the same provider id moves the status on from Delivered.
            await WebHookAsync("message_status", $"{{\"id\":\"s2\",\"type\":\"MESSAGE_STATUS\",\"channel\":\"whatsapp\",\"messageId\":\"{providerId}\",\"timestamp\":\"2024-05-02T10:05:00\",\"messageStatus\":{{\"code\":\"READ\",\"timestamp\":\"2024-05-02T10:05:00\"}}}}");
            var read = fixture.ReadMessage(messageId);
            Assert.Equal(MessageStatus.Read, read.Status);
            // The change time is taken from the READ event's timestamp, 10:05, not from the time
            // the webhook was handled.
            Assert.Equal(new DateTime(2024, 5, 2, 10, 5, 0), read.StatusChangedTime);
        }

        [Fact]
        public async Task A_message_webhook_stores_the_incoming_text_and_its_downloaded_file()
        {
            var providerId = "in-" + Guid.NewGuid().ToString("N");
            var fileUrl = ApiUrl.Substring(0, ApiUrl.LastIndexOf("/v2")) + "/files/receipt.txt";
            using var http = new HttpClient();
            // The file is fetched directly so its bytes can be compared with what the module
            // stores.
            var expected = await http.GetByteArrayAsync(fileUrl);

            await WebHookAsync("message", $"{{\"id\":\"m1\",\"type\":\"MESSAGE\",\"channel\":\"whatsapp\",\"direction\":\"IN\",\"timestamp\":\"2024-05-02T11:00:00\",\"message\":{{\"id\":\"{providerId}\",\"from\":\"5511999990009\",\"to\":\"shop\",\"direction\":\"IN\",\"channel\":\"whatsapp\",\"timestamp\":\"2024-05-02T11:00:00\",\"contents\":[{{\"type\":\"text\",\"text\":\"Here is my receipt\"}},{{\"type\":\"file\",\"fileUrl\":\"{fileUrl}\",\"fileMimeType\":\"text/plain\",\"fileName\":\"receipt.txt\"}}]}}}}");

            using var scope = fixture.Services.CreateScope();
            // Incoming messages are looked up by provider name and by the message id from the
            // webhook payload.
            var message = scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>().GetRepository<IMessageRepository>().GetByProviderId("Zenvia", new MessageProviderId(providerId));
            Assert.Equal(MessageDirection.IN, message.Direction);
            Assert.Equal("5511999990009", message.Sender.Address);
            Assert.Equal("Here is my receipt", message.Body.Text);
            var attachment = Assert.Single(message.Attachments);
            Assert.Equal("receipt.txt", (string)attachment.FileName);
            BlobReferenceResourceName blobName = default;
            // The attachment's FileUri must parse as a blob reference resource name, which carries
            // the id of the stored blob.
            Assert.True(BlobReferenceResourceName.TryParse(attachment.FileUri, ref blobName));
            // The stored blob content must equal the bytes fetched directly, so the module
            // downloaded the file rather than only keeping its URL.
            Assert.Equal(expected, scope.ServiceProvider.GetRequiredService<IBlobManager>().GetBlobByReference(new BlobReferenceId(blobName.BlobReferenceId)).Content);

            // A contact card without a name.
            var contactId = "in-" + Guid.NewGuid().ToString("N");
            await WebHookAsync("message", $"{{\"id\":\"m2\",\"type\":\"MESSAGE\",\"channel\":\"whatsapp\",\"direction\":\"IN\",\"timestamp\":\"2024-05-02T11:01:00\",\"message\":{{\"id\":\"{contactId}\",\"from\":\"5511999990009\",\"to\":\"shop\",\"direction\":\"IN\",\"channel\":\"whatsapp\",\"timestamp\":\"2024-05-02T11:01:00\",\"contents\":[{{\"type\":\"contacts\",\"contacts\":[{{\"phones\":[{{\"phone\":\"5511999990008\"}}]}}]}}]}}}}");
            // A contact with phones but no name still yields a body; the check covers only the
            // phone line.
            Assert.Contains("Fone(s): 5511999990008", fixture.Read(u => u.GetRepository<IMessageRepository>().GetByProviderId("Zenvia", new MessageProviderId(contactId))).Body.Text);
        }

        [Fact]
        public async Task A_webhook_of_an_unknown_name_or_provider_is_refused()
        {
            // "status" is not a webhook name the zenvia provider handles, so the command must
            // fail.
            await Assert.ThrowsAnyAsync<Exception>(() => WebHookAsync("status", "{}"));
            // A provider name with no registered handler must fail as well, whatever the webhook
            // name.
            await Assert.ThrowsAnyAsync<Exception>(() => fixture.Module.ExecuteCommandAsync(new WebHookHandleCommand("Nobody", "message", "{}", new Dictionary<string, string>(), new Dictionary<string, string>())));
        }

        [Fact]
        public async Task A_template_is_read_from_the_api_and_kept_in_the_cache()
        {
            var cacheProvider = fixture.Services.GetRequiredService<ICacheProvider>();
            // The parser is built directly from the container's template client factory and cache,
            // and Initialize sets the token before any parse.
            var parser = new ZenviaTemplateParser(fixture.Services.GetRequiredService<IZenAPITemplateClientFactory>(), cacheProvider);
            parser.Initialize(Token);

            var text = await parser.ParseAsync(TemplateId, new Dictionary<string, string> { ["name"] = "Ann", ["order"] = "117" }, CancellationToken.None);

            // The template's placeholders are filled from the dictionary by name: "name" gives Ann
            // and "order" gives 117.
            Assert.Equal("Olá Ann, o seu pedido 117 está pronto para retirada.", text);
            // The parsed template is kept in the "MessageBot:Zenvia:Templates" cache region under
            // its template id.
            Assert.True(cacheProvider.Get("MessageBot:Zenvia:Templates").TryGet(TemplateId, out ZenAPITemplate _));
        }

        [Fact]
        public async Task With_diagnostics_on_each_exchange_with_the_api_is_logged()
        {
            var outboxId = AddOutbox(Token);
            var messageId = await PostAsync(outboxId, "5511999990001");
            // Diagnostics is switched on in the shared configuration, so the finally block must
            // switch it off again or later tests would keep logging.
            fixture.Settings["MessageBots:Diagnostics"] = "true";
            try
            {
                await fixture.Module.ExecuteCommandAsync(new OutboxDispatchCommand(outboxId));

                // Bodies that are not JSON, a form sent and a text file received, pass as they are.
                using var http = fixture.Services.GetRequiredService<MessageBots.Infrastructure.Services.IHttpClientFactory>().Create();
                using var form = await http.PostAsync(ApiUrl + "/channels/whatsapp/messages", new FormUrlEncodedContent(new Dictionary<string, string> { ["to"] = "5511999990001" }));
                // The form carries no token, so the stub answers 401 Unauthorized.
                Assert.Equal(System.Net.HttpStatusCode.Unauthorized, form.StatusCode);
                // The text file comes back with its content intact.
                Assert.Contains("Receipt 2024-117", await http.GetStringAsync(ApiUrl.Substring(0, ApiUrl.LastIndexOf("/v2")) + "/files/receipt.txt"));
            }
            finally
            {
                fixture.Settings["MessageBots:Diagnostics"] = "false";
            }
            var providerId = fixture.ReadMessage(messageId).ProviderId.Value;

            // The $1 placeholder is bound positionally to the unnamed parameter added below, and
            // the LIKE pattern finds the log entry whose details contain the provider id.
            using var command = fixture.Services.GetRequiredService<DbDataSource>().CreateCommand("SELECT description FROM wecdb.logentry WHERE type = 4 AND details LIKE '%' || $1 || '%'");
            var parameter = command.CreateParameter();
            parameter.Value = providerId;
            command.Parameters.Add(parameter);
            // The logged description is the HTTP method followed by the full request URL of the
            // send.
            Assert.Equal($"POST: {ApiUrl}/channels/whatsapp/messages", await command.ExecuteScalarAsync());
        }

        private string AddOutbox(string token) =>
            fixture.AddOutbox("Zenvia", $"{{\"channel\":\"WhatsApp\",\"apiToken\":\"{token}\",\"sender\":\"shop\"}}");

        private async Task<MessageId> PostAsync(string outboxId, string recipient)
        {
            var result = await fixture.Module.ExecuteCommandAsync(new PostMessageCommand(outboxId, recipient, "Order", "Your order is ready", true));
            // The command answers with the new message id as text, which is parsed for the
            // repository reads.
            return MessageId.Parse(result.MessageId);
        }

        private Task WebHookAsync(string name, string json) =>
            fixture.Module.ExecuteCommandAsync(new WebHookHandleCommand("zenvia", name, json, new Dictionary<string, string>(), new Dictionary<string, string>()));
    }
}
