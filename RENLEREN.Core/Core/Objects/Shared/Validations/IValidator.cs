namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// Validates objects of type T, adding its findings to the context.
    /// </summary>
    public interface IValidator<T>
    {
        void Validate(ValidationContext<T> context);
    }
}
