namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// Starts logged steps of a run.
    /// </summary>
    public interface IScopedLogger
    {
        IScopedLoggerItem StartItem<TSource>(string title);
    }
}
