using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages
{
    internal class UserAvatarHelper
    {
        /// <summary>
        /// Gets the user's avatar.
        /// </summary>
        /// <returns>The bytes of user's avatar.</returns>
        public static byte[] GetMyAvatar()
        {
            return AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail.SmallAvatar;
        }
    }
}
