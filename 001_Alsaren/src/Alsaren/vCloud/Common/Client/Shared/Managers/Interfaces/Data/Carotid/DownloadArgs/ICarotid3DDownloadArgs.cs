namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs
{
    /// <summary>
    /// The outcome of downloading one of an exam's 3D files.
    /// </summary>
    public interface ICarotid3DDownloadArgs
    {
        string ExamDataId { get; }
    }
}
