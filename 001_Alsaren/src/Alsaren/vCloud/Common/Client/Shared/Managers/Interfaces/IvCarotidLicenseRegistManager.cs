namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The carotid build's local data options (backup, restore, server control).
    /// </summary>
    public interface IvCarotidLicenseRegistManager : IClientManager
    {
    }
}
