namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// Writes log lines for the type T; messages are composite formats ("{0}") with their arguments.
    /// </summary>
    public interface ILogger<T>
    {
        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(string format, params object[] args);

        void Error(Exception exception, string format, params object[] args);
    }
}
