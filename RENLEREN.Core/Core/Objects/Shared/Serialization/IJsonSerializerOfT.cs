namespace RENLEREN.Core.Objects.Shared.Serialization
{
    /// <summary>
    /// Reads and writes objects of one type as JSON, with that type's own rules.
    /// </summary>
    public interface IJsonSerializer<T>
    {
        T Deserialize(string json);

        string Serialize(T obj);
    }
}
