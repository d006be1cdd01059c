/*
 * Address entry that is locally stored, shareable, and has a display name.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IAddress : ILocalDbStorage, ISharedTarget
    {
        string DisplayName { get; }
    }
}
