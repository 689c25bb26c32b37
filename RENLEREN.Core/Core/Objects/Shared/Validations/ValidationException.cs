/*
 * Builds the exception that a throwing ValidationState raises. Create copies the results and joins
 * only the Error ones into the message, as "path: message" parts separated by "; ". It keeps the
 * whole list, warnings and infos included, in Results.
 */
namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// Thrown when an object has validation errors; the message lists them.
    /// </summary>
    public class ValidationException : Exception
    {
        protected ValidationException(string message, object target, IList<ValidationResult> results)
            : base(message)
        {
            this.Target = target;
            this.Results = results;
        }

        public object Target { get; }

        public IList<ValidationResult> Results { get; }

        public static ValidationException Create(object target, IList<ValidationResult> results)
        {
            results = results?.ToList() ?? new List<ValidationResult>();

            var errors = results
                .Where(r => r.Severity == ValidationSeverity.Error)
                .Select(r => string.IsNullOrEmpty(r.Path) ? r.Message : $"{r.Path}: {r.Message}");

            // A null target gives "Object is not valid: " followed by the errors.
            var message = $"{target?.GetType().Name ?? "Object"} is not valid: {string.Join("; ", errors)}";

            return new ValidationException(message, target, results);
        }
    }
}
