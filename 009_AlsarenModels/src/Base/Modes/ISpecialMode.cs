namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A mode built on top of another one (strain, TVI and the like).
    /// </summary>
    public interface ISpecialMode
    {
    }
}
