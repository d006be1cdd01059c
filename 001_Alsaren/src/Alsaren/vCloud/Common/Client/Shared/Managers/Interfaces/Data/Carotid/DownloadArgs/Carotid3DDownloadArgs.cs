using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs
{
    /// <summary>
    /// A 3D file of an exam that was downloaded to FilePath.
    /// </summary>
    public abstract class Carotid3DDownloadArgs : EventArgs, ICarotid3DDownloadArgs
    {
        protected Carotid3DDownloadArgs(string examDataId, string filePath)
        {
            ExamDataId = examDataId;
            FilePath = filePath;
        }

        public string ExamDataId { get; }

        public string FilePath { get; }
    }

    /// <summary>
    /// The exam's surface file (the volume's size, physical data and texture images).
    /// </summary>
    public class SurfaceDownloadArgs : Carotid3DDownloadArgs
    {
        public SurfaceDownloadArgs(string examDataId, string filePath) : base(examDataId, filePath)
        {
        }
    }

    /// <summary>
    /// The exam's model file (the volume's slices).
    /// </summary>
    public class MdlDownloadArgs : Carotid3DDownloadArgs
    {
        public MdlDownloadArgs(string examDataId, string filePath) : base(examDataId, filePath)
        {
        }
    }

    /// <summary>
    /// A 3D file of the exam could not be downloaded.
    /// </summary>
    public class Download3DFailedArgs : EventArgs, ICarotid3DDownloadArgs
    {
        public Download3DFailedArgs(string examDataId)
        {
            ExamDataId = examDataId;
        }

        public string ExamDataId { get; }
    }
}
