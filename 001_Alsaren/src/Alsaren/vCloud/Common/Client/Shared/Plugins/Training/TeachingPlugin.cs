/*
 * Defines the Teaching client plugin; its constructor only passes PluginType.Teaching to the
 * ClientPlugin base constructor.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training
{
    using Common.ViewModels;
    using Managers;
    using Teaching.ViewModels;

    internal class TeachingPlugin : ClientPlugin
    {
        public TeachingPlugin()
            : base(PluginType.Teaching)
        {
        }
    }
}
