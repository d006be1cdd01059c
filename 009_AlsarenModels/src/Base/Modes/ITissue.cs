namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A tissue (2D) mode.
    /// </summary>
    public interface ITissue
    {
    }
}
