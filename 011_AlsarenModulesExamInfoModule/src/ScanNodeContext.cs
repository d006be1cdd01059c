/*
 * Pairs an exam with an optional scan and builds the text ids that name scan nodes. The public
 * helpers take the exam id, application id, original application id and, for a scan, the scan id,
 * and pass them to one private formatter so every id shares one layout. GetCurrentScanNodeId uses
 * the application of the probe on the active scan image.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
    public class ScanNodeContext
    {
        public ExamInfo ExamInfo { get; private set; }
        public ScanInfo ScanInfo { get; private set; }

        public ScanNodeContext(ExamInfo examInfo, ScanInfo scanInfo = null)
        {
            ExamInfo = examInfo;
            ScanInfo = scanInfo;
        }

        public static string GenerateScanNodeId(ExamInfo examInfo, ApplicationInfo application)
        {
            return GenerateScanNodeId(examInfo.ExamId, application.Id, application.OriginalId);
        }

        public static string GenerateScanNodeId(ExamInfo examInfo, ScanInfo scanInfo)
        {
            return GenerateScanNodeId(examInfo.ExamId, scanInfo.ApplicationInfo.Id, scanInfo.ApplicationInfo.OriginalId, scanInfo.ScanId);
        }

        public static string GetCurrentScanNodeId(ExamInfo examInfo)
        {
            // Stays empty when there is no probe manager, no active visual, no probe or
            // application, or the exam is null or closed.
            var scanNodeId = string.Empty;
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (null != probeManager && null != probeManager.ScanImage.ActiveVisual)
            {
                var activeProbe = probeManager.ScanImage.ActiveVisual.Probe;
                if (null != examInfo && !examInfo.IsClosed && null != activeProbe && null != activeProbe.Application)
                {
                    scanNodeId = GenerateScanNodeId(examInfo, activeProbe.Application);
                }

            }

            return scanNodeId;
        }

        private static string GenerateScanNodeId(string examId, string applicationId,
                                                 string originalApplicationId, string scanId = null)
        {
            // Example: exam E1, app A, ref B and no scan give
            // "[ExamId:E1][AppId:A,refId:B][scanId:]", because a null scan id formats as empty
            // text.
            return string.Format("[ExamId:{0}][AppId:{1},refId:{2}][scanId:{3}]",
                                 examId, applicationId, originalApplicationId, scanId);
        }
    }
}
