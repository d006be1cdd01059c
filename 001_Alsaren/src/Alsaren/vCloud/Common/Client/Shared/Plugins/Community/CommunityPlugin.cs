/*
 * Registers the community plugin under PluginType.Community and gives it a ChatPageViewModel,
 * created in the constructor, as its view model.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community
{
    internal class CommunityPlugin : ClientPlugin
    {
        public CommunityPlugin()
            : base(PluginType.Community)
        {
            ViewModel = new ChatPageViewModel();
        }
    }
}
