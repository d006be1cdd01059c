// Stand-in for the DisplayPlugin assembly's client plugin: the client hands it its settings, its
// display channels, its local exam images and its local data when it loads the plugin.
using DisplayPlugin.Managers.Interfaces;

namespace DisplayPlugin.Common.Interfaces
{
    public interface IClientDisplayPlugin : IDisplayPlugin
    {
        void Initialize(IDisplayPluginSetting setting, IVidChannelManager channelManager, IExamImageManager examImageManager, IVidLocalDataManager localDataManager);
    }

    /// <summary>
    /// The settings a display plugin runs with: the client's language and the folder it logs to.
    /// </summary>
    public interface IDisplayPluginSetting
    {
        string Language { get; set; }

        string LoggerPath { get; set; }
    }
}
