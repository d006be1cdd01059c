using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    /// <summary>
    /// Chat message sent by this user.
    /// </summary>
    interface IMyMessageViewModel : IViewModel
    {
    }
}
