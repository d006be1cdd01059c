namespace Alsaren.vCloud.Report.Interfaces
{
    /// <summary>
    /// Makes the preview pictures of a report's pages; the platform manager hands it on.
    /// </summary>
    public interface IReportPreviewImagesGenerater
    {
    }
}

namespace Alsaren.vCloud.ReportGenerator
{
    using Alsaren.vCloud.Report.Interfaces;

    /// <summary>
    /// The client's report preview pictures; the start gives it to the platform manager.
    /// </summary>
    public class ReportPreviewImagesGenerater : IReportPreviewImagesGenerater
    {
    }
}
