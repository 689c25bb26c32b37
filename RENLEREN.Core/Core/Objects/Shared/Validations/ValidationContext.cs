namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// Creates validation contexts.
    /// </summary>
    public static class ValidationContext
    {
        /// <summary>
        /// With throwOnError the context throws ValidationException at the first error, so a validator refuses bad input;
        /// otherwise it only collects the results.
        /// </summary>
        public static ValidationContext<T> Create<T>(T target, bool throwOnError)
        {
            return new ValidationContext<T>(target, throwOnError);
        }
    }

    /// <summary>
    /// The object under validation and the state that collects what validators find.
    /// </summary>
    public class ValidationContext<T>
    {
        internal ValidationContext(T target, bool throwOnError)
        {
            this.Target = target;
            this.State = new ValidationState(target, throwOnError);
        }

        public T Target { get; }

        public ValidationState State { get; }

        public IList<ValidationResult> Results => this.State.Results;

        /// <summary>
        /// Adds an error saying the value at the path is missing.
        /// </summary>
        public void AddMissingPath(string path)
        {
            this.State.AddError("Missing value", path);
        }
    }
}
