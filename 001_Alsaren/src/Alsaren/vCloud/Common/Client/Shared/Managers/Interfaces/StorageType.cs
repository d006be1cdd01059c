namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Where an upgrade package's files are kept: the upgrade file server, or object storage (UFile).
    /// </summary>
    public enum StorageType
    {
        FileServer,
        UFile,
    }
}
