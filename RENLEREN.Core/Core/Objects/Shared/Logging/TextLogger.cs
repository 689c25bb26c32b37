/*
 * Formats each log call into one timestamped line carrying the level and the simple name of T. The
 * exception text is appended on the next line when there is one. The line is written and flushed
 * under a lock on the writer, and every public level method funnels into Write.
 */
using System.Globalization;

namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// Writes "time [LEVEL] Type: message" lines to a text writer, standard error by default.
    /// </summary>
    public class TextLogger<T> : ILogger<T>
    {
        private readonly TextWriter writer;

        public TextLogger()
            : this(Console.Error)
        {
        }

        public TextLogger(TextWriter writer)
        {
            Guard.Argument(writer, nameof(writer)).Against.Null();

            this.writer = writer;
        }

        public void Debug(string format, params object[] args)
        {
            this.Write("DEBUG", null, format, args);
        }

        public void Info(string format, params object[] args)
        {
            this.Write("INFO", null, format, args);
        }

        public void Warn(string format, params object[] args)
        {
            this.Write("WARN", null, format, args);
        }

        public void Error(string format, params object[] args)
        {
            this.Write("ERROR", null, format, args);
        }

        public void Error(Exception exception, string format, params object[] args)
        {
            this.Write("ERROR", exception, format, args);
        }

        private void Write(string level, Exception exception, string format, object[] args)
        {
            // With no arguments the format is written as it is, so braces in a plain message need
            // no escaping; with arguments, "{0} rows" and 5 give "5 rows", formatted with the
            // invariant culture.
            var message = args == null || args.Length == 0
                ? format
                : string.Format(CultureInfo.InvariantCulture, format, args);

            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {typeof(T).Name}: {message}";
            if (exception != null)
                line += Environment.NewLine + exception;

            lock (this.writer)
            {
                this.writer.WriteLine(line);
                this.writer.Flush();
            }
        }
    }
}
