/*
 * Internal manager that exposes the available client plugins and a collection of shared targets.
 */
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    internal interface IClientPluginManager : IClientManager
    {
        IEnumerable<IClientPlugin> AvailablePlugins { get; }

        ISharedTargetCollection GetSharedTargets { get; }
    }
}
