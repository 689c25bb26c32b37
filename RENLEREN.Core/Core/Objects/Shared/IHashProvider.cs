namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Computes hashes as lowercase hexadecimal text.
    /// </summary>
    public interface IHashProvider
    {
        /// <summary>
        /// The SHA-1 hash of the data as 40 lowercase hexadecimal characters.
        /// </summary>
        string SHA1(byte[] data);
    }
}
