namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A time-motion (M) mode.
    /// </summary>
    public interface ITimeMotion
    {
    }
}
