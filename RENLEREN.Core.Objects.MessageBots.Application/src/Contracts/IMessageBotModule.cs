/*
 * Entry point that runs a command, with or without a typed result, as an awaitable task.
 */
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Contracts
{
    public interface IMessageBotModule
    {
        Task ExecuteCommandAsync(ICommand command);
        Task<TResult> ExecuteCommandAsync<TResult>(ICommand<TResult> command);
    }
}
