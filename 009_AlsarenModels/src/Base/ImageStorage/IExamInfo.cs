using System;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    ///     Defines the exam information.
    /// </summary>
    public interface IExamInfo
    {
        /// <summary>
        ///     Gets exam identity, eg. 20130404-095907.273.
        /// </summary>
        string ExamId { get; }

        /// <summary>
        ///     Gets and sets extra information, eg. replay file or urm report etc.
        /// </summary>
        string ExtraInfo { get; }

        /// <summary>
        ///     Gets name of performing physician.
        /// </summary>
        string PerformingPhysician { get; }

        /// <summary>
        ///     Gets name of referring physician.
        /// </summary>
        string ReferringPhysician { get; }

        /// <summary>
        ///     Gets name of operator.
        /// </summary>
        string Operator { get; }

        /// <summary>
        ///     Gets and sets description that is defined by user.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        ///     Defines the comment for exam.
        /// </summary>
        string Comment { get; }

        /// <summary>
        ///     Gets accession number.
        /// </summary>
        string AccessionNumber { get; }

        /// <summary>
        ///     Gets patient info.
        /// </summary>
        IPatientInfo Patient { get; }

        /// <summary>
        ///     Gets date of the exam.
        /// </summary>
        DateTime ExamDate { get; }

        /// <summary>
        ///     Return true if no image included..
        /// </summary>
        bool IsEmpty { get; }
        
        /// <summary>
        /// 编辑worksheet的开关
        /// </summary>
        bool IsLoadingWorksheet { get; }

        /// <summary>
        /// Study Instance UID for DICOM Mode 
        ///  只有DICOM 模式针对这个属性赋值，其他的没有处理，不作为公用属性
        /// </summary>
        string DicomStudyInstanceUid { get; }

        /// <summary>
        /// Each event follows a change of the property with the same name.
        /// </summary>
        event EventHandler AccessionNumberChanged;
        event EventHandler CommentChanged;
        event EventHandler PerformingPhysicianChanged;
        /// <summary>
        /// Raised when worksheet loading ends, after IsLoadingWorksheet was true.
        /// </summary>
        event EventHandler LoadWorksheetFinished;

        /// <summary>
        /// Marks the exam as changed so that it is saved again.
        /// </summary>
        void SetIsDirtyTrue();
    }
}
