namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// Starts items that write their title, object, script, result or error and elapsed time to a text writer (standard
    /// error by default) when disposed.
    /// </summary>
    public class ScopedLogger : IScopedLogger
    {
        private readonly TextWriter writer;

        public ScopedLogger()
            : this(Console.Error)
        {
        }

        public ScopedLogger(TextWriter writer)
        {
            Guard.Argument(writer, nameof(writer)).Against.Null();

            this.writer = writer;
        }

        public IScopedLoggerItem StartItem<TSource>(string title)
        {
            return new ScopedLoggerItem(this.writer, typeof(TSource).Name, title);
        }
    }
}
