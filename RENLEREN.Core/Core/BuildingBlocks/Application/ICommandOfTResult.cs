namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// A command whose handler returns a TResult.
    /// </summary>
    public interface ICommand<TResult>
    {
    }
}
