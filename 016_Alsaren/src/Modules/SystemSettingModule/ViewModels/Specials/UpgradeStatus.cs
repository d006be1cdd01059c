/*
 * Two upgrade states; Nodatafound shares the value of NoUpgrade, so the two compare equal.
 */
using System.Security.Cryptography;
using Alsaren.Infrastructure;
using Alsaren.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// 系统升级状态
    /// </summary>
    public enum UpgradeStatus
    {
        HasUpgrade,
        NoUpgrade,
        Nodatafound = NoUpgrade
    }
}
