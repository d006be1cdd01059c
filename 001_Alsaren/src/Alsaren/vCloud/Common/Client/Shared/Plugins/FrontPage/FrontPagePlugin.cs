using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage
{
    /// <summary>
    /// Plugin of type FrontPage; its menu entry shows the front page page.
    /// </summary>
    internal class FrontPagePlugin : ClientPlugin
    {
        public FrontPagePlugin() : base(PluginType.FrontPage)
        {
            ViewModel = new FrontPageViewModel() { Description = Type.ToString() };
        }
    }
}
