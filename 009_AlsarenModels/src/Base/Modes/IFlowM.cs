namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A colour-flow M mode.
    /// </summary>
    public interface IFlowM
    {
    }
}
