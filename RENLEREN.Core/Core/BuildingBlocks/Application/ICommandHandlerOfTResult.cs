namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// Runs one command type and returns its result.
    /// </summary>
    public interface ICommandHandler<TCommand, TResult> where TCommand : ICommand<TResult>
    {
        Task<TResult> Handle(TCommand command, CancellationToken cancellationToken);
    }
}
