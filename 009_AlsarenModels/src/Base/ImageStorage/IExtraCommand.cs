namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// Extra instructions handed to an image store.
    /// </summary>
    public interface IExtraCommand
    {
    }
}
