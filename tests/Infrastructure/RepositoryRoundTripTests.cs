/*
 * Writes messages, a bot request and schedules to the fixture's database and reads them back,
 * checking that nothing is lost or changed between the domain objects and their storage. Messages
 * are created either through the post command or straight through the repository, changed,
 * committed, and then read or listed in a later unit of work. The checks cover every message
 * status and its list filter, limits that count whole messages when attachments are present, a
 * request with an empty parameter list, and every schedule repeat kind.
 */
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Media;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Infrastructure
{
    [Collection("module")]
    public class RepositoryRoundTripTests
    {
        private const string SmtpSettings = "{\"protocol\":\"SMTP\",\"server\":\"127.0.0.1\",\"port\":2525,\"ssl\":false,\"user\":\"bot@example.org\",\"pwd\":\"secret\"}";
        private readonly ModuleFixture fixture;

        public RepositoryRoundTripTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task Every_message_status_is_stored_read_back_and_filtered_as_itself()
        {
            var outboxId = fixture.AddOutbox("Email", SmtpSettings);
            // One setter per status; WaitingSend leaves the posted message as it was.
            var setters = new Dictionary<MessageStatus, Action<Message>>
            {
                [MessageStatus.WaitingSend] = m => { },
                [MessageStatus.Sent] = m => m.SetSentStatus(new MessageProviderId("p")),
                [MessageStatus.Delivered] = m => m.SetDeliveredStatus(DateTime.Now),
                [MessageStatus.Read] = m => m.SetReadStatus(),
                [MessageStatus.Error] = m => m.SetErrorStatus("failed"),
            };
            var ids = new Dictionary<MessageStatus, MessageId>();

            foreach (var (status, set) in setters)
            {
                // The subject is the status name; true asks for deferring, so the message waits to
                // be sent instead of going out.
                var posted = await fixture.Module.ExecuteCommandAsync(new PostMessageCommand(outboxId, "ann@example.org", status.ToString(), "text", true));
                ids[status] = MessageId.Parse(posted.MessageId);
                // Read also serves for writing here: Complete commits the change, and 0 is
                // returned only because Read needs a result.
                fixture.Read(u =>
                {
                    var repository = u.GetRepository<IMessageRepository>();
                    var message = repository.Get(ids[status]);
                    set(message);
                    repository.Update(message);
                    u.Complete();
                    return 0;
                });
            }

            foreach (var status in setters.Keys)
            {
                Assert.Equal(status, fixture.ReadMessage(ids[status]).Status);

                // Each status has a filter member with the same name.
                var filter = Enum.Parse<MessageStatusFilter>(status.ToString());
                // Listing by the test's own outbox means exactly one match proves the filter keeps
                // that status and no other.
                var listed = fixture.Read(u => u.GetRepository<IMessageRepository>().ListAsync(filter, outboxId: outboxId).Result);
                Assert.Equal(ids[status], Assert.Single(listed).Id);
            }
            Assert.Equal(MessageSendMode.Deferred, fixture.ReadMessage(ids[MessageStatus.WaitingSend]).SendMode);
        }

        [Fact]
        public void Limits_count_messages_so_each_comes_back_with_all_its_attachments()
        {
            var outboxId = fixture.AddOutbox("Email", SmtpSettings);
            // A unique recipient so FindLatest can only see the two messages added below.
            var recipient = MessageAddressCollection.Parse($"{Guid.NewGuid():N}@example.org");
            var attachments = new[] { "a.txt", "b.txt" }.Select(name => new MessageAttachment(new Uri("http://127.0.0.1/" + name), new AttachmentFileName(name), MimeType.Parse("text/plain"))).ToList();
            fixture.Read(u =>
            {
                // Two messages, each with the same two attachments.
                for (var i = 0; i < 2; i++)
                    u.GetRepository<IMessageRepository>().Add(new Message(new MessageId(Guid.NewGuid()), DateTime.Now, MessageDirection.OUT, MessageAddress.Parse("bot@example.org"), recipient, null, null,
                        "Files", MessageBody.FromText("See the files."), MessageStatus.Sent, DateTime.Now, MessageSendMode.Deferred, null, "Email", null, MessageChannel.Email,
                        attachments, new MessageProviderId(Guid.NewGuid().ToString()), null, null, new MessageOutboxId(outboxId), null));
                u.Complete();
                return 0;
            });

            Assert.Equal(2, fixture.Read(u => u.GetRepository<IMessageRepository>().FindLatest(recipient: recipient)).Attachments.Count);
            // A limit of 1 returns one message with both attachments, so the limit counts messages
            // rather than joined attachment rows.
            Assert.Equal(2, Assert.Single(fixture.Read(u => u.GetRepository<IMessageRepository>().ListAsync(outboxId: outboxId, limit: 1).Result)).Attachments.Count);
            Assert.Single(fixture.Read(u => u.GetRepository<IMessageRepository>().ListProviderIdsAsync(outboxId: outboxId, limit: 1).Result));
        }

        [Fact]
        public void A_request_without_parameters_is_read_back_without_any()
        {
            var request = MessageBotRequest.Create(new UpgradeCode("bot-test-greeting"), "backend");

            var read = fixture.Read(u =>
            {
                u.GetRepository<IMessageBotRequestRepository>().Add(request);
                u.Complete();
                // Read back in the same unit of work after the commit.
                return u.GetRepository<IMessageBotRequestRepository>().Get(request.Id);
            });

            // The parameters come back as an empty collection, not null.
            Assert.Empty(read.Parameters);
        }

        [Fact]
        public void Every_repeat_kind_of_a_schedule_is_stored_and_read_back_with_its_parameters()
        {
            var bot = new UpgradeCode("{5E1A7C3B-0D2F-4B6A-9C8E-1F2A3B4C5D6E}");
            var start = new DateTime(2026, 12, 1, 8, 0, 0);

            // Every repeat kind is written, None included, each with interval 10, month day 5, no
            // week days and one parameter.
            foreach (var kind in Enum.GetValues<ScheduleRepeatKind>())
            {
                var read = fixture.Read(u =>
                {
                    var repository = u.GetRepository<IScheduleRepository>();
                    var schedule = new Schedule(repository.NextId(), kind.ToString(), bot, false, start, null, kind, 10, 5,
                        new ScheduleRepeatWeekDays(), new List<ScheduleParameter> { new ScheduleParameter("City", "Lisbon") });
                    repository.Add(schedule);
                    u.Complete();
                    return repository.Get(schedule.Id);
                });

                Assert.Equal(kind, read.RepeatKind);
                Assert.Equal(bot, read.MessageBotUpgradeCode);
                Assert.False(read.Enabled);
                // The lookup name differs from the stored "City" only in case, so finding it shows
                // that parameter lookup ignores case.
                Assert.Equal("Lisbon", read.FindParameter("city").Value);
            }
        }
    }
}
