namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Holds a visual paused while it is on the stack.
    /// </summary>
    public interface IVisualPauser
    {
    }
}
