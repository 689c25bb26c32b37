/*
 * Collects what a caller sets on one logged step (upgrade code, script and language, a result
 * summary, an error) while a stopwatch started at construction runs. On the first Dispose it
 * builds an entry of one to four lines and writes it to the shared writer. Setters called after
 * that do not reach the output, and repeated Dispose calls write nothing.
 */
using System.Diagnostics;
using System.Text;

namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// A step started by ScopedLogger; it is written once, when disposed.
    /// </summary>
    internal sealed class ScopedLoggerItem : IScopedLoggerItem
    {
        private readonly TextWriter writer;
        private readonly string source;
        private readonly string title;
        /// <summary>
        /// Started when the item is created, so the logged time spans from StartItem to Dispose.
        /// </summary>
        private readonly Stopwatch watch = Stopwatch.StartNew();
        private string upgradeCode;
        private string script;
        private string language;
        private string result;
        private Exception error;
        private bool disposed;

        public ScopedLoggerItem(TextWriter writer, string source, string title)
        {
            this.writer = writer;
            this.source = source;
            this.title = title;
        }

        public void SetScript(string script, string language)
        {
            this.script = script;
            this.language = language;
        }

        public void SetResult(int columnCount, int rowCount)
        {
            this.result = $"{columnCount} column(s), {rowCount} row(s)";
        }

        public void SetError(Exception ex)
        {
            this.error = ex;
        }

        public void AssignObject(UpgradeCode upgradeCode)
        {
            // Stored through UpgradeCode's implicit conversion to string; a null text leaves the
            // "(object ...)" part out of the entry.
            this.upgradeCode = upgradeCode;
        }

        public void Dispose()
        {
            if (this.disposed)
                return;

            this.disposed = true;
            this.watch.Stop();

            var text = new StringBuilder();
            text.Append($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [ITEM] {this.source}: {this.title}");
            if (this.upgradeCode != null)
                text.Append($" (object {this.upgradeCode})");
            // The status reads "failed" whenever SetError received a non-null exception, even if a
            // result was also set, as in "Load: title - ok in 42 ms" versus "- failed in 42 ms".
            text.Append($" - {(this.error == null ? "ok" : "failed")} in {this.watch.Elapsed.TotalMilliseconds:0} ms");
            if (this.script != null)
                text.AppendLine().Append($"  script ({this.language}): {this.script}");
            if (this.result != null)
                text.AppendLine().Append($"  result: {this.result}");
            if (this.error != null)
                text.AppendLine().Append($"  error: {this.error}");

            // Locking on the writer, as TextLogger also does, keeps entries sent concurrently to
            // the same writer from interleaving.
            lock (this.writer)
            {
                this.writer.WriteLine(text.ToString());
                this.writer.Flush();
            }
        }
    }
}
