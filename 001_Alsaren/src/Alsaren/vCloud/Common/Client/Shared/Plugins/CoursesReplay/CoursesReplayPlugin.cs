using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.CoursesReplay
{
    /// <summary>
    /// Registers the CoursesReplay plugin type and sets no view model of its own (no page is registered for it).
    /// </summary>
    internal class CoursesReplayPlugin : ClientPlugin
    {
        public CoursesReplayPlugin()
            : base(PluginType.CoursesReplay)
        {
        }
    }
}
