namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// A command without a result, run by its ICommandHandler.
    /// </summary>
    public interface ICommand
    {
    }
}
