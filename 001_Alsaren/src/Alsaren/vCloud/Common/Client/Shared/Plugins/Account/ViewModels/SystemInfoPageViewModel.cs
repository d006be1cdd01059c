using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// The mobile page about the client: its version.
    /// </summary>
    public class SystemInfoPageViewModel : BasePageViewModel, ISystemInfoPageViewModel
    {
        public string Version { get; } = typeof(SystemInfoPageViewModel).Assembly.GetName().Version.ToString();
    }
}
