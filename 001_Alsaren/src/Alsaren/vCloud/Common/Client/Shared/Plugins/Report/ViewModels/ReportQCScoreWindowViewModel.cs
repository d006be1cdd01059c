// Written from its callers (ReportQCWindow, NewPreviewReportWindow): the texts of a report's quality review,
// one for each item of the review window.
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    public class ReportQCScoreWindowViewModel : BasePageViewModel, IReportQCScoreWindowViewModel
    {
        public string EssentialInformation { get; set; }

        public string ReportDescriptionAndMeasurement { get; set; }

        public string UltrasonicPrompt { get; set; }

        public string TheReportImageIsClear { get; set; }

        public string Other { get; set; }
    }
}
