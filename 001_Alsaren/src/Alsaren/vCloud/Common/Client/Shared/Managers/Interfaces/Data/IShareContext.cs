/*
 * Pairs the target something is shared to with the parameters of the shared message, both as
 * get-only properties.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public interface IShareContext
    {
        ISharedTarget SharedTarget { get; }

        IShareMessageParameter ShareMessageParameter { get; }
    }
}
