namespace RENLEREN
{
    /// <summary>
    /// Entry point of the argument checks: Guard.Argument(value, name).Against.Rule()...
    /// </summary>
    public static class Guard
    {
        public static ArgumentInfo<T> Argument<T>(T value, string name)
        {
            return new ArgumentInfo<T>(value, name);
        }
    }
}
