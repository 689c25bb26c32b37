namespace RENLEREN.Core.Objects.Shared.Serialization
{
    /// <summary>
    /// Reads and writes objects of any type as JSON.
    /// </summary>
    public interface IJsonSerializer
    {
        string Serialize(object obj);

        T Deserialize<T>(string json);
    }
}
