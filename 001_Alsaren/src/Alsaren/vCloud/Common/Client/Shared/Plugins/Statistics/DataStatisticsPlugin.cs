using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics
{
    /// <summary>
    /// Plugin of type DataStatistics; its menu entry shows the data statistics page.
    /// </summary>
    internal class DataStatisticsPlugin : ClientPlugin
    {
        public DataStatisticsPlugin() : base(PluginType.DataStatistics)
        {
            ViewModel = new DataStatisticsViewModel() { Description = Type.ToString() };
        }
    }
}
