namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Storage model.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Key used by the storage helper to get and delete records by id.
        /// </summary>
        string Id { get; }
    }
}
