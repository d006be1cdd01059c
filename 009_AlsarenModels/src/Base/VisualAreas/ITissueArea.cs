namespace Alsaren.Models.Base.VisualAreas
{
    /// <summary>
    /// A visual area showing a tissue (2D) image.
    /// </summary>
    public interface ITissueArea
    {
    }
}
