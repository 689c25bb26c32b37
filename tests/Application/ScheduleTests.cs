/*
 * Checks schedules against the shared module fixture. ScheduleFactory gives a new schedule its
 * bot's parameters. One pass of ScheduleMonitorBackgroundTask over a due enabled schedule and a
 * due disabled one is expected to end in UnauthorizedAccessException, the licence refusal, without
 * recording an occurrence.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Application
{
    [Collection("module")]
    public class ScheduleTests
    {
        private static readonly UpgradeCode Bot = new UpgradeCode("bot-test-greeting");
        private readonly ModuleFixture fixture;

        public ScheduleTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public void A_new_schedule_takes_the_parameters_of_its_bot()
        {
            var stored = fixture.Read(u =>
            {
                using var scope = fixture.Services.CreateScope();
                var schedule = scope.ServiceProvider.GetRequiredService<ScheduleFactory>().Create("Morning", Bot, DateTime.Now.AddDays(1));
                u.GetRepository<IScheduleRepository>().Add(schedule);
                u.Complete();
                return u.GetRepository<IScheduleRepository>().Get(schedule.Id);
            });

            // "Domain" is the one parameter that MessageBotExecuteTests also passes to
            // bot-test-greeting.
            Assert.Equal(new[] { "Domain" }, stored.Parameters.Select(p => p.Name));
            Assert.True(stored.Enabled);
        }

        [Fact]
        public async Task The_monitor_runs_due_enabled_schedules_and_a_refused_run_leaves_the_schedule_due()
        {
            var due = DateTime.Now.AddMinutes(-5);
            var ids = fixture.Read(u =>
            {
                var repository = u.GetRepository<IScheduleRepository>();
                // Removes the schedules that List(false) returns before adding the two below, so
                // schedules left by other tests don't join the monitor's pass.
                foreach (var old in repository.List(false))
                    repository.Delete(old);
                // Were the disabled one run, its unknown bot would fail with "not found".
                var disabled = new Schedule(repository.NextId(), "Disabled", new UpgradeCode("no-such-bot"), false, due, null, ScheduleRepeatKind.None, 0, 0, null, new List<ScheduleParameter>());
                // Both are five minutes overdue with ScheduleRepeatKind.None; they differ in the
                // enabled flag, the bot and the parameters.
                var enabled = new Schedule(repository.NextId(), "Enabled", Bot, true, due, null, ScheduleRepeatKind.None, 0, 0, null, new List<ScheduleParameter> { new ScheduleParameter("Domain", "example.org") });
                repository.Add(disabled);
                repository.Add(enabled);
                u.Complete();
                return enabled.Id;
            });

            using (var scope = fixture.Services.CreateScope())
            {
                var monitor = scope.ServiceProvider.GetRequiredService<ScheduleMonitorBackgroundTask>();
                // The refusal reaches the caller of Execute instead of being absorbed by the
                // monitor.
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => monitor.Execute(CancellationToken.None));
            }

            // A null LastOccur means no occurrence was recorded, so the schedule is still due for
            // the next pass.
            Assert.Null(fixture.Read(u => u.GetRepository<IScheduleRepository>().Get(ids)).LastOccur);
        }
    }
}
