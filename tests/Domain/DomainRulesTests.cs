/*
 * Checks the domain rules of messages, schedules and threads in memory, with no database or mail
 * server: how addresses parse, how an outgoing message moves between statuses, how a schedule
 * computes its next run, and that a thread holds each message and participant once. Each test
 * builds its own objects, so the tests share no state.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.Shared;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Domain
{
    public class MessageRulesTests
    {
        /// <summary>
        /// Builds a fresh outgoing e-mail with a sender alias and two recipients, one with an alias
        /// and one bare.
        /// </summary>
        private static Message NewMessage() => Message.CreateOUT(
            MessageAddress.Parse("Bot <bot@example.org>"),
            MessageAddressCollection.Parse("Ann <ann@example.org>,bob@example.org"),
            "Subject", MessageBody.FromText("Hello"), "Email", null, MessageChannel.Email);

        [Fact]
        public void Addresses_are_parsed_with_their_aliases()
        {
            var recipients = MessageAddressCollection.Parse("Ann <ann@example.org>,bob@example.org");

            // Order is kept and only the address part is compared here.
            Assert.Equal(new[] { "ann@example.org", "bob@example.org" }, recipients.Select(a => a.Address));
            Assert.Equal("Ann", recipients.First().Alias);
            // Equality includes the alias, so one address with and without an alias gives two
            // different values.
            Assert.NotEqual(new MessageAddress("ann@example.org", "Ann"), new MessageAddress("ann@example.org"));
            // A blank string has no address in it and must be refused rather than yield an empty
            // address.
            Assert.Throws<ArgumentException>(() => MessageAddress.Parse(" "));

            // A space after the comma, and a comma inside an alias, as a mail header writes them.
            var spaced = MessageAddressCollection.Parse("\"Doe, John\" <john@example.org>, bob@example.org");
            Assert.Equal(new[] { "john@example.org", "bob@example.org" }, spaced.Select(a => a.Address));
            Assert.Equal("Doe, John", spaced.First().Alias);
            // Value of a collection built from the same two addresses must parse back to an equal
            // collection, so Value has to quote an alias holding a comma, or the split would yield
            // three entries.
            Assert.Equal(spaced, MessageAddressCollection.Parse(new MessageAddressCollection(new MessageAddress("john@example.org", "Doe, John"), new MessageAddress("bob@example.org")).Value));
        }

        [Fact]
        public void An_outgoing_message_waits_to_be_sent_and_moves_through_its_statuses()
        {
            var message = NewMessage();
            Assert.Equal(MessageStatus.WaitingSend, message.Status);
            Assert.Equal(MessageDirection.OUT, message.Direction);

            message.SetErrorStatus(new InvalidOperationException("outer", new Exception("inner")));
            Assert.Equal(MessageStatus.Error, message.Status);
            // The stored error joins the exception's message and its inner exception's message
            // with one space.
            Assert.Equal("outer inner", message.Error);

            // A later success overrides an earlier error: the status becomes Sent, the error is
            // cleared and the provider id is kept.
            message.SetSentStatus(new MessageProviderId("p-1"));
            Assert.Equal(MessageStatus.Sent, message.Status);
            Assert.Null(message.Error);
            Assert.Equal(new MessageProviderId("p-1"), message.ProviderId);
        }

        [Fact]
        public void Referenced_provider_ids_are_kept_once()
        {
            var message = NewMessage();
            // Duplicates are dropped within one call and across calls: a, a, b and then b leave
            // two ids.
            message.AddReferencedProviderIds(new MessageProviderId("a"), new MessageProviderId("a"), new MessageProviderId("b"));
            message.AddReferencedProviderIds(new MessageProviderId("b"));

            Assert.Equal(2, message.ReferencedProviderId.Count);
        }
    }

    public class ScheduleRulesTests
    {
        private static readonly UpgradeCode Bot = new UpgradeCode("{0B6D3F8E-2E8A-4C1F-9B1A-6E0F3C2D1A00}");

        /// <summary>
        /// Builds an enabled schedule with id 1, as if read back from storage, so that NextOccur
        /// comes from start, last run, repeat kind, interval, month day and week days.
        /// </summary>
        private static Schedule Load(DateTime start, DateTime? lastOccur, ScheduleRepeatKind kind, short value, short day = 0, ScheduleRepeatWeekDays weekDays = null)
            => new Schedule(new ScheduleId(1), "every", Bot, true, start, lastOccur, kind, value, day, weekDays, new List<ScheduleParameter>());

        [Fact]
        public void Interval_schedules_fire_after_start_then_step_from_the_last_run()
        {
            var start = new DateTime(2026, 1, 15, 8, 0, 0);

            // With no last run an interval schedule fires one second after its start; once it has
            // run, each kind steps from the last run, a week counting seven days.
            Assert.Equal(start.AddSeconds(1), Load(start, null, ScheduleRepeatKind.Minute, 5).NextOccur);
            Assert.Equal(start.AddMinutes(5), Load(start, start, ScheduleRepeatKind.Minute, 5).NextOccur);
            Assert.Equal(start.AddHours(2), Load(start, start, ScheduleRepeatKind.Hour, 2).NextOccur);
            Assert.Equal(start.AddDays(3), Load(start, start, ScheduleRepeatKind.Day, 3).NextOccur);
            Assert.Equal(start.AddDays(14), Load(start, start, ScheduleRepeatKind.Week, 2).NextOccur);
            // Stored second intervals below the floor are raised to ten seconds.
            Assert.Equal(start.AddSeconds(10), Load(start, start, ScheduleRepeatKind.Second, 3).NextOccur);
        }

        [Fact]
        public void Month_day_is_clamped_to_the_length_of_the_month_and_first_falls_in_the_start_month()
        {
            var last = new DateTime(2026, 1, 15, 8, 0, 0);

            // Day 31 one month after 15 January lands in February, which has 28 days in 2026, so
            // the day is clamped to 28 and the time of day is kept.
            Assert.Equal(new DateTime(2026, 2, 28, 8, 0, 0), Load(last, last, ScheduleRepeatKind.Month, 1, 31).NextOccur);
            // Without a last run the first occurrence is day 20 of the start month itself.
            Assert.Equal(new DateTime(2026, 1, 20, 8, 0, 0), Load(last, null, ScheduleRepeatKind.Month, 1, 20).NextOccur);
        }

        [Fact]
        public void Week_days_pick_the_next_chosen_day_then_skip_to_the_next_week_of_the_interval()
        {
            var wednesday = new DateTime(2026, 12, 9, 8, 0, 0);
            var friday = new DateTime(2026, 12, 11, 8, 0, 0);
            // The assertions treat the second and sixth flags as Monday and Friday.
            var mondayAndFriday = new ScheduleRepeatWeekDays(false, true, false, false, false, true, false);

            Assert.Equal(friday, Load(wednesday, wednesday, ScheduleRepeatKind.Week, 1, 0, mondayAndFriday).NextOccur);
            // After Friday 11 December the next chosen day is Monday 14 December; with interval 2
            // one more week is skipped, giving 21 December.
            Assert.Equal(new DateTime(2026, 12, 14, 8, 0, 0), Load(wednesday, friday, ScheduleRepeatKind.Week, 1, 0, mondayAndFriday).NextOccur);
            Assert.Equal(new DateTime(2026, 12, 21, 8, 0, 0), Load(wednesday, friday, ScheduleRepeatKind.Week, 2, 0, mondayAndFriday).NextOccur);
        }

        [Fact]
        public void A_one_off_schedule_has_no_next_run_once_it_ran_and_intervals_are_checked()
        {
            // The start is a day ahead, so the one-off run is still pending and NextOccur equals
            // the start.
            var start = DateTime.Now.AddDays(1);
            var once = Load(start, null, ScheduleRepeatKind.None, 0);
            Assert.Equal(start, once.NextOccur);

            once.Executed();
            Assert.Null(once.NextOccur);

            // Any exception is expected for a five-second interval, under the ten-second floor,
            // and for month day 32.
            Assert.ThrowsAny<Exception>(() => once.RepeatBySeconds(5));
            Assert.ThrowsAny<Exception>(() => once.RepeatByMonth(1, 32));
        }
    }

    public class ThreadRulesTests
    {
        [Fact]
        public void A_message_and_a_participant_join_a_thread_once()
        {
            var thread = MessageThread.Create(new MessageThreadId(new string('a', 40)), "Subject");
            var messageId = new MessageId(Guid.NewGuid());

            thread.AddMessage(messageId);
            // TryAddMessage reports a duplicate by returning false, while AddMessage throws for
            // the same id.
            Assert.False(thread.TryAddMessage(messageId));
            Assert.ThrowsAny<Exception>(() => thread.AddMessage(messageId));

            Assert.True(thread.AddParticipant(new MessageThreadParticipantId("ann@example.org"), "Ann"));
            // A participant is keyed by its id alone; a second add under another alias returns
            // false and adds nothing.
            Assert.False(thread.AddParticipant(new MessageThreadParticipantId("ann@example.org"), null));
            Assert.Single(thread.Messages);
            Assert.Single(thread.Participants);
        }
    }
}
