/*
 * Accumulates findings of every severity in one list, which ValidationContext exposes. Only
 * AddError can stop a validation: with throwOnError set it records the error and then throws, so a
 * validator's code after its first error does not run. Warnings and infos never throw.
 */
namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// Collects the results of a validation; when told to, it throws ValidationException at the first error.
    /// </summary>
    public class ValidationState
    {
        private readonly object target;
        private readonly bool throwOnError;
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        internal ValidationState(object target, bool throwOnError)
        {
            this.target = target;
            this.throwOnError = throwOnError;
        }

        public IList<ValidationResult> Results => this.results;

        public bool HasErrors => this.results.Any(r => r.Severity == ValidationSeverity.Error);

        public void AddError(string message, string path = null)
        {
            this.results.Add(new ValidationResult(ValidationSeverity.Error, message, path));

            // The result is added before the throw, so the exception's message and Results include
            // this error along with the earlier findings.
            if (this.throwOnError)
                throw ValidationException.Create(this.target, this.results);
        }

        public void AddWarn(string message, string path = null)
        {
            this.results.Add(new ValidationResult(ValidationSeverity.Warn, message, path));
        }

        public void AddInfo(string message, string path = null)
        {
            this.results.Add(new ValidationResult(ValidationSeverity.Info, message, path));
        }
    }
}
