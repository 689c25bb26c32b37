namespace RENLEREN.Core.BuildingBlocks.Domain
{
    /// <summary>
    /// Base of the exceptions that report a broken domain rule.
    /// </summary>
    public class DomainException : Exception
    {
        public DomainException(string message) : base(message)
        {
        }

        public DomainException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
