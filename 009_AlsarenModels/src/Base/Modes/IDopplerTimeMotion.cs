namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A Doppler spectrum mode.
    /// </summary>
    public interface IDopplerTimeMotion
    {
    }
}
