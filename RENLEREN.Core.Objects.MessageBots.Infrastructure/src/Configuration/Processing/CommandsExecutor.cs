/*
 * Dispatches a command to its registered handler. It builds the closed handler interface type from
 * the command's run-time class, resolves that type from the service provider and calls Handle
 * through reflection, with one path for commands that return a result and one for commands that do
 * not.
 */
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.BuildingBlocks.Application;
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Processing
{
    internal class CommandsExecutor
    {
        private const string HandleMethodName = "Handle";
        private readonly IServiceProvider serviceProvider;

        public CommandsExecutor(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        internal async Task<TResult> Execute<TResult>(ICommand<TResult> command, CancellationToken cancellationToken = default)
        {
            // Uses the run-time type, so a command passed as its interface still finds the handler
            // for its concrete class.
            Type commandHandlerType = typeof(ICommandHandler<,>).MakeGenericType(command.GetType(), typeof(TResult));

            var commandHandler = serviceProvider.GetRequiredService(commandHandlerType);

            // An exception thrown by Handle before it returns a task arrives wrapped in
            // TargetInvocationException; one that faults the returned task surfaces unwrapped at
            // the await.
            var task = (Task<TResult>)commandHandlerType.GetMethod(HandleMethodName).Invoke(commandHandler, new object[] { command, cancellationToken });

            return await task;
        }

        internal async Task Execute(ICommand command, CancellationToken cancellationToken = default)
        {
            Type commandHandlerType = typeof(ICommandHandler<>).MakeGenericType(command.GetType());

            var commandHandler = serviceProvider.GetRequiredService(commandHandlerType);

            var task = (Task)commandHandlerType.GetMethod(HandleMethodName).Invoke(commandHandler, new object[] { command, cancellationToken });

            await task;
        }
    }
}
