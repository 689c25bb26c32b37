namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// An object that keeps the results of its last validation.
    /// </summary>
    public interface IValidatable
    {
        IList<ValidationResult> ValidationResults { get; }
    }
}
