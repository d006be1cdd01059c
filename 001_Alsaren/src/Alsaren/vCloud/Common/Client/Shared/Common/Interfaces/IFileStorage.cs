namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Storage model kept in files; LocalDataManager routes it to the file storage of its type.
    /// </summary>
    public interface IFileStorage : IStorage
    {
    }
}
