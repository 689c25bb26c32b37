namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// One finding of a validation: its severity, its message and the path of the value it is about.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(ValidationSeverity severity, string message, string path)
        {
            this.Severity = severity;
            this.Message = message;
            this.Path = path;
        }

        public ValidationSeverity Severity { get; }

        public string Message { get; }

        /// <summary>
        /// Where the problem is, e.g. "MessageBot.Messages[0].Text"; null when not tied to a value.
        /// </summary>
        public string Path { get; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.Path)
                ? $"{this.Severity}: {this.Message}"
                : $"{this.Severity}: {this.Path}: {this.Message}";
        }
    }
}
