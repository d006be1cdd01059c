namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// An overlay drawn on a visual area (annotation, body pattern, guide line, ROI).
    /// </summary>
    public interface IAdorner
    {
    }
}
