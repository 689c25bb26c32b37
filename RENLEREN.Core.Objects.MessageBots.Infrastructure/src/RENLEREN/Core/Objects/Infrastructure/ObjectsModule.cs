/*
 * Runs a module's commands. Each call opens a new scope from the root provider and hands the
 * command to a CommandsExecutor built on that scope. Scoped services such as the unit of work
 * therefore live for exactly one command and are disposed when it ends.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Processing;

namespace RENLEREN.Core.Objects.Infrastructure
{
    /// <summary>
    /// Base of an objects module: each command runs in a scope of its own, through its handler.
    /// </summary>
    public abstract class ObjectsModule
    {
        private readonly IServiceProvider serviceProvider;

        protected ObjectsModule(IServiceProvider serviceProvider)
        {
            Guard.Argument(serviceProvider, nameof(serviceProvider)).Against.Null();

            this.serviceProvider = serviceProvider;
        }

        public async Task ExecuteCommandAsync(ICommand command)
        {
            using var scope = serviceProvider.CreateScope();

            await new CommandsExecutor(scope.ServiceProvider).Execute(command);
        }

        public async Task<TResult> ExecuteCommandAsync<TResult>(ICommand<TResult> command)
        {
            using var scope = serviceProvider.CreateScope();

            // Awaited inside the using, so the scope stays alive until the handler has finished.
            return await new CommandsExecutor(scope.ServiceProvider).Execute(command);
        }
    }
}
