namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Storage model kept in the per-account database.
    /// </summary>
    public interface ILocalDbStorage : IStorage
    {
    }
}
