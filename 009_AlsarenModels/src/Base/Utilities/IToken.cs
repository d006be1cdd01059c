namespace Alsaren.Models.Base.Utilities
{
    /// <summary>
    /// Handle returned by a registration, handed back to undo it.
    /// </summary>
    public interface IToken
    {
    }
}
