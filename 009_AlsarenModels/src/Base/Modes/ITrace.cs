namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A trace mode (ECG and other physiological traces).
    /// </summary>
    public interface ITrace
    {
    }
}
