/*
 * Kind of community data being downloaded: an image or wav audio.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    public enum DownloadDataType
    {
        Image,
        Wav
    }
}
