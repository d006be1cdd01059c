using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The targets the plugins can share to.
    /// </summary>
    public interface ISharedTargetCollection : IEnumerable<ISharedTarget>
    {
    }
}
