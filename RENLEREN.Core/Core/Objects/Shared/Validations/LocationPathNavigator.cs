namespace RENLEREN.Core.Objects.Shared.Validations
{
    /// <summary>
    /// An immutable path to a value, e.g. "MessageBot.Messages[0].Text"; each step returns a new navigator.
    /// </summary>
    public class LocationPathNavigator
    {
        private readonly string path;

        public LocationPathNavigator()
            : this(string.Empty)
        {
        }

        public LocationPathNavigator(string path)
        {
            this.path = path ?? string.Empty;
        }

        /// <summary>
        /// The path of an element of the collection at this path: "a[i]".
        /// </summary>
        public LocationPathNavigator this[int index] => new LocationPathNavigator($"{this.path}[{index}]");

        /// <summary>
        /// The path of a member of the value at this path: "a.member" (or "member" from the root).
        /// </summary>
        public LocationPathNavigator Forward(string member)
        {
            if (string.IsNullOrEmpty(member))
                return this;

            return new LocationPathNavigator(this.path.Length == 0 ? member : this.path + "." + member);
        }

        /// <summary>
        /// The path without its last member or index; the root stays the root.
        /// </summary>
        public LocationPathNavigator Parent()
        {
            var cut = Math.Max(this.path.LastIndexOf('.'), this.path.LastIndexOf('['));
            return new LocationPathNavigator(cut < 0 ? string.Empty : this.path.Substring(0, cut));
        }

        public override string ToString() => this.path;

        public static implicit operator string(LocationPathNavigator navigator) => navigator?.path;
    }
}
