using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account
{
    internal sealed class MyPlugin : ClientPlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MyPlugin"/> class.
        /// </summary>
        public MyPlugin()
            : base(PluginType.My)
        {
            // The page description is the name of the plugin type.
            Reserved = true;
            ViewModel = new ViewModels.MyPageViewModel { Description = Type.ToString() };
        }
    }
}
