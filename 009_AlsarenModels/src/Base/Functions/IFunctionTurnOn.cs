namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// 功能开关
    /// </summary>
    public interface IFunctionTurnOn
    {
        /// <summary>
        /// Tells whether function state turn on.
        /// </summary>
        bool IsOpen { get; set; }
    }
}
