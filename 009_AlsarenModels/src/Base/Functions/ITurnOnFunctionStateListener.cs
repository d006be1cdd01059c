namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// Interface for function running state turn on
    /// </summary>
    public interface ITurnOnFunctionStateListener
    {
        /// <summary>
        /// Check wether state listener running state is turn on
        /// </summary>
        bool IsRunning { get; }
    }
}
