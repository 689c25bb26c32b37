namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The session a pipeline runs for: the user name.
    /// </summary>
    public class SessionFeature : ISessionFeature
    {
        public SessionFeature(string userName)
        {
            this.UserName = userName;
        }

        public string UserName { get; }
    }
}
