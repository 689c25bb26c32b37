namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// IHashProvider over the .NET cryptography classes.
    /// </summary>
    public class HashProvider : IHashProvider
    {
        public string SHA1(byte[] data)
        {
            Guard.Argument(data, nameof(data)).Against.Null();

            return Convert.ToHexStringLower(System.Security.Cryptography.SHA1.HashData(data));
        }
    }
}
