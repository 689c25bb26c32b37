namespace RENLEREN.Core.BuildingBlocks.Domain.Models
{
    /// <summary>
    /// An entity: two instances of the same type are equal when their identity components are
    /// equal one by one (null components allowed).
    /// </summary>
    public abstract class Entity
    {
        protected Entity()
        {
        }

        protected abstract IEnumerable<object> GetIdentityComponents();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj is null || obj.GetType() != GetType())
                return false;

            return GetIdentityComponents().SequenceEqual(((Entity)obj).GetIdentityComponents());
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();

            foreach (object component in GetIdentityComponents())
                hash.Add(component);

            return hash.ToHashCode();
        }

        public static bool operator ==(Entity left, Entity right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(Entity left, Entity right)
        {
            return !(left == right);
        }
    }
}
