namespace RENLEREN.Core.Objects.Shared.Logging
{
    /// <summary>
    /// One logged step of a run; what is set on it is written when it is disposed.
    /// </summary>
    public interface IScopedLoggerItem : IDisposable
    {
        void SetScript(string script, string language);

        void SetResult(int columnCount, int rowCount);

        void SetError(Exception ex);

        void AssignObject(UpgradeCode upgradeCode);
    }
}
