/*
 * Plain holder that bundles a report's info with its titles, images and exam data. Every property
 * starts as null.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    public class ReportData
    {
        public ReportInfo ReportInfo { get; set; }

        public IEnumerable<string> Titles { get; set; }

        public IEnumerable<ImageInfo> Images { get; set; }

        public IEnumerable<ExamData> ExamDatas { get; set; }
    }
}
