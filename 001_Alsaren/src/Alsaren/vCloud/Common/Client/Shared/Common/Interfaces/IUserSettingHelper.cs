/*
 * Adds writing an ISetting and deleting the settings to setting reading.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface IUserSettingHelper : ISettingHelper
    {
        void Write(vCloud.Common.Client.Shared.Managers.Interfaces.ISetting param);

        void Delete();
    }
}
