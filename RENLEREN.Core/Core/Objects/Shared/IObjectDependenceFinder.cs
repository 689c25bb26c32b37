namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Lists the dependences of an object of one type.
    /// </summary>
    public interface IObjectDependenceFinder<TObject>
    {
        IEnumerable<ObjectDependence> FindAll(TObject obj);
    }
}
