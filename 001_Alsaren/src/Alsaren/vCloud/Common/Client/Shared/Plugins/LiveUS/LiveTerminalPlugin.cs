/*
 * Registers a ClientPlugin of PluginType.Live whose view model is a TerminalsPageViewModel, with
 * the plugin's Type value in text form as its description.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS
{
    internal class LiveTerminalPlugin : ClientPlugin
    {
        public LiveTerminalPlugin() : base(PluginType.Live)
        {
            this.ViewModel = new TerminalsPageViewModel() { Description = Type.ToString() };
        }
    }
}
