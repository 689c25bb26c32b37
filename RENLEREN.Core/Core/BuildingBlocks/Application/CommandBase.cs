namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// Base class of commands without a result.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        protected CommandBase()
        {
        }
    }
}
