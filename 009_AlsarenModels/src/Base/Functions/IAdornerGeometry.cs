namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Geometry a function hands to its adorner.
    /// </summary>
    public interface IAdornerGeometry
    {
    }
}
