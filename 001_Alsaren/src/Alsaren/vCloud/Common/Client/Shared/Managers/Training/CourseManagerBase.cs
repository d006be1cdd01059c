using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Training
{
    public abstract class CourseManagerBase : ClientManager
    {
        protected CourseManagerBase()
        {
            VCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            LocalDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
        }

        protected IvCloudClientManager VCloudClientManager { get; }

        protected ILocalDataManager LocalDataManager { get; }
    }
}
