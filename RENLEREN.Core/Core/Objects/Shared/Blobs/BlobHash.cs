/*
 * Wraps the hash of a blob's content as a lowercased 40-character string. Two hashes are equal
 * when their strings are equal by ordinal comparison.
 */
namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// The SHA-1 hash (40 hex characters) that identifies a blob's content.
    /// </summary>
    public sealed class BlobHash : IEquatable<BlobHash>
    {
        public BlobHash(string value)
        {
            // Nothing here checks that the characters are hex digits.
            Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace().ExactLengthViolation(40);

            // Lowercasing makes hashes that differ only in letter case the same value, and Equals
            // and GetHashCode rely on this.
            this.Value = value.ToLowerInvariant();
        }

        public string Value { get; }

        public override string ToString()
        {
            return this.Value;
        }

        public bool Equals(BlobHash other)
        {
            return other is not null && this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as BlobHash);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public static bool operator ==(BlobHash left, BlobHash right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(BlobHash left, BlobHash right)
        {
            return !(left == right);
        }

        public static explicit operator string(BlobHash hash)
        {
            // A null hash converts to a null string instead of throwing.
            return hash?.Value;
        }
    }
}
