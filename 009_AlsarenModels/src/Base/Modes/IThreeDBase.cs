namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// What every 3D and 4D mode shares.
    /// </summary>
    public interface IThreeDBase
    {
    }
}
