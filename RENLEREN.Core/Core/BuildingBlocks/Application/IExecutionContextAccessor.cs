namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// The current execution context: its session, user and whether diagnostics are on.
    /// </summary>
    public interface IExecutionContextAccessor
    {
        bool IsAvailable { get; }

        bool DiagnosticsEnabled { get; }

        long SessionId { get; }

        string UserName { get; }
    }
}
