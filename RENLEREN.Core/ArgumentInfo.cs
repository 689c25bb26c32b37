namespace RENLEREN
{
    /// <summary>
    /// An argument value and its name, as given to Guard.Argument; checking starts at Against.
    /// </summary>
    public readonly struct ArgumentInfo<T>
    {
        public ArgumentInfo(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }

        public ArgumentAgainst<T> Against => new ArgumentAgainst<T>(Value, Name);
    }
}
