// Written: the image quality reviews (declared by no version, and no protocol message carries them).
// The Lorvizo client keeps them in its own memory (Lorvizo.AddQC/EditQC/GetQualityControlDatasById);
// only the members the quality review page uses.
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    /// <summary>
    /// One item score of a review; Sort is the item's place (0..4) on the review page.
    /// </summary>
    public class QualityControlScoreItemClientMessage
    {
        public int Sort { get; set; }

        public double Score { get; set; }
    }

    /// <summary>
    /// One account's review of an image.
    /// </summary>
    public class QualityControlMessage2
    {
        public string ControlPersonId { get; set; }

        public string ControlPersonName { get; set; }

        public string Opinion { get; set; }

        public double Score { get; set; }

        public DateTime ControlTime { get; set; }

        public List<QualityControlScoreItemClientMessage> ScoreItems { get; set; }
    }

    /// <summary>
    /// The reviews of one image.
    /// </summary>
    public class GetQCDataByIdResult
    {
        public List<QualityControlMessage2> QualityControlDatas { get; set; }
    }

    /// <summary>
    /// A report of an exam record that holds reviews.
    /// </summary>
    public class QualityControlGroupData
    {
        public string ReportId { get; set; }
    }

    /// <summary>
    /// The reports of an exam record that hold reviews.
    /// </summary>
    public class GetAllQCInfosOfReportResult
    {
        public List<QualityControlGroupData> QualityControlGroupDatas { get; set; }
    }
}
