using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// 本地检查影像
    /// </summary>
    public class LocalExamImage : ImageModel
    {
        /// <summary>
        /// Set only by a constructor.
        /// </summary>
        public string ExamRecordId { get; }
        /// <summary>
        /// The id is built from the exam data id plus the local time to the millisecond. For
        /// example, "d1" at 2020-03-05 14:07:09.042 gives "d1-20200305140709042". Two images made
        /// in the same millisecond for the same data id get the same id.
        /// </summary>
        public LocalExamImage(byte[] imageBytes, string examRecordId, string examDataId)
        {
            ImageBytes = imageBytes;
            ExamRecordId = examRecordId;
            var curTime = DateTime.Now;
            Id = examDataId + "-" + string.Format("{0:yyyyMMddHHmmss}{1:d3}", curTime, curTime.Millisecond);
        }

        /// <summary>
        /// Written for the build: an image of a carotid exam also keeps its scan type (the display and the
        /// carotid measure button pass it).
        /// </summary>
        public LocalExamImage(byte[] imageBytes, string examRecordId, string examDataId, string carotidScanType)
            : this(imageBytes, examRecordId, examDataId)
        {
            CarotidScanType = carotidScanType;
        }

        public string CarotidScanType { get; }

        /// <summary>
        /// Written for the build: chosen in the local images tab for export (LocalExamImagesView).
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Rebuilds an image that already has an id, for example one loaded back from storage.
        /// </summary>
        public LocalExamImage(string id, byte[] imageBytes, string examRecordId)
        {
            Id = id;
            ImageBytes = imageBytes;
            ExamRecordId = examRecordId;
        }
    }

    /// <summary>
    /// 报告单
    /// </summary>
    public class WorkSheetImage : LocalExamImage
    {
        /// <summary>
        /// New worksheet image whose id is stamped with the current time.
        /// </summary>
        public WorkSheetImage(byte[] imageBytes, string examRecordId, string examDataId)
            : base(imageBytes, examRecordId,examDataId)
        {
        }

        /// <summary>
        /// Worksheet image that keeps an existing id.
        /// </summary>
        public WorkSheetImage(string id, byte[] imageBytes, string examRecordId)
            : base(id, imageBytes, examRecordId)
        {
        }
    }

    /// <summary>
    /// 生长发育图
    /// </summary>
    public class ObGraphImage : LocalExamImage
    {
        /// <summary>
        /// New growth graph image whose id is stamped with the current time.
        /// </summary>
        public ObGraphImage(byte[] imageBytes, string examRecordId, string examDataId)
            : base(imageBytes, examRecordId,examDataId)
        {
        }
        /// <summary>
        /// Growth graph image that keeps an existing id.
        /// </summary>
        public ObGraphImage(string id, byte[] imageBytes, string examRecordId)
          : base(id, imageBytes, examRecordId)
        {
        }
    }
}
