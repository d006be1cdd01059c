using Alsaren.Infrastructure;

namespace UtilityService
{
    /// <summary>
    /// For Task manager only
    /// </summary>
    interface IThreadAffinityMaskSetter
    {
        /// <summary>
        /// Releases the affinity setting made for task manager threads.
        /// </summary>
        void Close();
    }
}
