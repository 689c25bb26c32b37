namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// Base class of commands with a result.
    /// </summary>
    public abstract class CommandBase<TResult> : ICommand<TResult>
    {
        protected CommandBase()
        {
        }
    }
}
