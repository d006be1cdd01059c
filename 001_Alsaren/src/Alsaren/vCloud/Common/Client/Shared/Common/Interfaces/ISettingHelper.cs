/*
 * Reads the settings and returns them as an ISetting.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    public interface ISettingHelper
    {
        /// <summary>
        /// Read setting
        /// </summary>
        ISetting Read(); 
    }
}
