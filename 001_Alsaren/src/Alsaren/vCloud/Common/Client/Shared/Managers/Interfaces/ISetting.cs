using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A settings file the setting helpers read and write; the local store keeps it by its id.
    /// </summary>
    public interface ISetting : IFileStorage
    {
    }
}
