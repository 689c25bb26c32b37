// The program's start: builds the module's container, applies the schema, then runs one verb
// through the module, or serves the background tasks and the webhooks.
using System.Globalization;
using Backend;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects;
using RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Application.Contracts;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;

// Content root is the binaries' folder, so the appsettings files are found there whatever the
// working directory.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
BackendServices.Configure(builder.Services, builder.Configuration);
var app = builder.Build();
var module = app.Services.GetRequiredService<IMessageBotModule>();

try
{
    // Runs before any verb is examined, so even the usage message needs a reachable database.
    BackendServices.ApplySchema(app.Services);

    switch (args.FirstOrDefault())
    {
        // Needs the outbox id, recipient, subject and text. "--deferred" is looked for anywhere in
        // the arguments. Exits with 1 when the outbox does not exist.
        case "post" when args.Length >= 5:
            var result = await module.ExecuteCommandAsync(new PostMessageCommand(args[1], args[2], args[3], args[4], args.Contains("--deferred")));
            Console.WriteLine(result.Found ? result.MessageId : $"Outbox not found: {args[1]}");
            return result.Found ? 0 : 1;
        case "dispatch" when args.Length == 2:
            await module.ExecuteCommandAsync(new OutboxDispatchCommand(args[1]));
            break;
        case "dispatch-all":
            await module.ExecuteCommandAsync(new OutboxDispatchAllCommand());
            break;
        case "receive":
            await module.ExecuteCommandAsync(new InboxReceiveCommand());
            break;
        case "thread-all":
            await module.ExecuteCommandAsync(new ThreadAllMessagesCommand());
            break;
        case "execute" when args.Length >= 2:
            // Each extra argument splits at its first '=': "a=b=c" gives key a with value "b=c",
            // and "flag" gives key flag with null. A repeated key makes ToDictionary throw, which
            // ends in the outer catch with exit code 1.
            var parameters = args.Skip(2).Select(a => a.Split('=', 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : null));
            await module.ExecuteCommandAsync(new MessageBotExecuteCommand(args[1], parameters));
            break;
        case "schedule" when args.Length == 4:
            // This verb skips the module's command path, so it opens its own scope and commits its
            // own unit of work.
            using (var scope = app.Services.CreateScope())
            {
                var unitOfWork = scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>();
                // The start is parsed with the invariant culture, so the accepted format does not
                // depend on the machine's locale.
                var schedule = scope.ServiceProvider.GetRequiredService<ScheduleFactory>().Create(args[2], new UpgradeCode(args[1]), DateTime.Parse(args[3], CultureInfo.InvariantCulture));
                unitOfWork.GetRepository<IScheduleRepository>().Add(schedule);
                unitOfWork.Complete();
                Console.WriteLine(schedule.Id.Value);
            }
            return 0;
        case "serve":
            // Defaults to 30 seconds when MessageBots:BackgroundIntervalSeconds is absent.
            var interval = TimeSpan.FromSeconds(app.Configuration.GetValue("MessageBots:BackgroundIntervalSeconds", 30));
            foreach (var taskType in new[] { typeof(ScheduleMonitorBackgroundTask), typeof(MessageOutboxMonitorBackgroundTask), typeof(MessageInboxMonitorBackgroundTask) })
                _ = RunEveryAsync(taskType, interval, app.Lifetime.ApplicationStopping);
            app.MapPost("/webhooks/{provider}/{name}", async (string provider, string name, HttpRequest request) =>
            {
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                try
                {
                    // Headers and query values are flattened to strings, with repeated values
                    // joined by commas.
                    await module.ExecuteCommandAsync(new WebHookHandleCommand(provider, name, body,
                        request.Headers.ToDictionary(h => h.Key, h => h.Value.ToString()),
                        request.Query.ToDictionary(q => q.Key, q => q.Value.ToString())));
                    return Results.Ok();
                }
                catch (Exception ex)
                {
                    // Any failure answers 400 with the innermost exception's type and message.
                    return Results.Problem(Describe(ex), statusCode: StatusCodes.Status400BadRequest);
                }
            });
            // Blocks until the host shuts down; only then are "done" and exit code 0 reached.
            await app.RunAsync();
            break;
        default:
            // Exit code 2 marks an unknown verb or a wrong number of arguments.
            Console.Error.WriteLine("usage: execute <upgradeCode> [name=value…] | post <outboxId> <recipient> <subject> <text> [--deferred] | dispatch <outboxId> | dispatch-all | receive | thread-all | schedule <upgradeCode> <description> <start> | serve");
            return 2;
    }

    Console.WriteLine("done");
    return 0;
}
catch (Exception ex)
{
    Console.Error.WriteLine(Describe(ex));
    return 1;
}

// Each background task runs in a fresh scope every interval; a failure is logged and the loop goes on.
async Task RunEveryAsync(Type taskType, TimeSpan interval, CancellationToken stopping)
{
    while (!stopping.IsCancellationRequested)
    {
        using (var scope = app.Services.CreateScope())
        {
            // Resolved by the task's concrete type in a fresh scope, so each task type must itself
            // be registered.
            var task = (IBackgroundTask)scope.ServiceProvider.GetRequiredService(taskType);
            try
            {
                await task.Execute(stopping);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{DateTime.Now:O} {task}: {Describe(ex)}");
            }
        }
        // Cancelling the delay faults it, and ContinueWith swallows that, so shutdown ends the
        // loop at the next check instead of raising.
        await Task.Delay(interval, stopping).ContinueWith(_ => { });
    }
}

static string Describe(Exception ex)
{
    // Peels off reflection and aggregate wrappers, so the message shows the exception that
    // actually caused the failure.
    while (ex is System.Reflection.TargetInvocationException or AggregateException && ex.InnerException != null)
        ex = ex.InnerException;
    return $"{ex.GetType().Name}: {ex.Message}";
}
