/*
 * Wraps a non-empty Guid as an id for blob references that compares by value. Its equality, hash
 * code and string form all come from the Guid.
 */
namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// The id of a named reference to a stored blob.
    /// </summary>
    public readonly struct BlobReferenceId : IEquatable<BlobReferenceId>
    {
        public BlobReferenceId(Guid value)
        {
            // This rejects Guid.Empty, but default(BlobReferenceId) still holds Guid.Empty,
            // because a struct can be created without calling this constructor.
            Guard.Argument(value, nameof(value)).Against.Default();

            this.Value = value;
        }

        public Guid Value { get; }

        public override string ToString()
        {
            // Guid.ToString() without a format gives the same hyphenated "D" form that
            // BlobManager.CreateBlobReference returns.
            return this.Value.ToString();
        }

        public bool Equals(BlobReferenceId other)
        {
            return this.Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is BlobReferenceId other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public static bool operator ==(BlobReferenceId left, BlobReferenceId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(BlobReferenceId left, BlobReferenceId right)
        {
            return !left.Equals(right);
        }

        public static explicit operator string(BlobReferenceId id)
        {
            return id.ToString();
        }
    }
}
