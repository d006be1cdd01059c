/*
 * Internal plugin contract: a reserved flag, a switchable active state, its PluginType, its view
 * model and an explicit Dispose.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    internal interface IClientPlugin
    {
        bool Reserved { get; }

        bool Active { get; set; }

        PluginType Type { get; }

        ViewModel ViewModel { get; }

        void Dispose();
    }
}
