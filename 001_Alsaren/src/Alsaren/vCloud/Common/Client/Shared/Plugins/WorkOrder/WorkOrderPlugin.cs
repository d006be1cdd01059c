/*
 * Plugin of type WorkOrderStystem whose constructor gives it a new WorkOrderSystemViewModel, which
 * the base class disposes.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder
{
    internal class WorkOrderPlugin : ClientPlugin
    {
        public WorkOrderPlugin() : base(PluginType.WorkOrderStystem)
        {
            ViewModel = new WorkOrderSystemViewModel();
        }
    }
}
