namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Gives access to the stored objects of one type by upgrade code.
    /// </summary>
    public interface IObjectStore<TObject>
    {
        /// <summary>
        /// The object with that upgrade code, or null when there is none.
        /// </summary>
        TObject Get(UpgradeCode upgradeCode);
    }
}
