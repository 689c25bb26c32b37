namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// How serious a validation result is; only Error blocks use of the object.
    /// </summary>
    public enum ValidationSeverity
    {
        Error,
        Warn,
        Info
    }
}
