using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using DisplayPlugin.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The client's local data as a display plugin sees it.
    /// </summary>
    public class VidLocalDataManager : IVidLocalDataManager
    {
        private readonly ILocalDataManager _localDataManager;

        public VidLocalDataManager(ILocalDataManager localDataManager)
        {
            _localDataManager = localDataManager;
        }

        public bool IsVelrilorServer { get; set; }
    }
}
