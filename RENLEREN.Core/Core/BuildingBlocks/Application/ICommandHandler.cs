namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// Runs one command type; resolved from the container by the command's runtime type.
    /// </summary>
    public interface ICommandHandler<TCommand> where TCommand : ICommand
    {
        Task Handle(TCommand command, CancellationToken cancellationToken);
    }
}
