namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A tissue time-motion (M) mode.
    /// </summary>
    public interface ITissueTimeMotion
    {
    }
}
