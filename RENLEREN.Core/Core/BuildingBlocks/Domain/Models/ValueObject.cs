namespace RENLEREN.Core.BuildingBlocks.Domain.Models
{
    /// <summary>
    /// A value object: two instances of the same type are equal when their atomic values are equal
    /// one by one (null components allowed, each compared with its own Equals).
    /// </summary>
    public abstract class ValueObject
    {
        protected ValueObject()
        {
        }

        protected abstract IEnumerable<object> GetAtomicValues();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj is null || obj.GetType() != GetType())
                return false;

            return GetAtomicValues().SequenceEqual(((ValueObject)obj).GetAtomicValues());
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();

            foreach (object value in GetAtomicValues())
                hash.Add(value);

            return hash.ToHashCode();
        }

        public static bool operator ==(ValueObject left, ValueObject right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(ValueObject left, ValueObject right)
        {
            return !(left == right);
        }
    }
}
