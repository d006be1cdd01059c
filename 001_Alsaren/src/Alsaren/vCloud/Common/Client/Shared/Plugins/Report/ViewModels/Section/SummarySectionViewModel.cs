using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Represents the report summary section view model.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels.TermSectionViewModelBase" />
    public class SummarySectionViewModel : TermSectionViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SummarySectionViewModel"/> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public SummarySectionViewModel(ReportData reportData)
        {
            Description = "Summaries";
            // The summary text comes from the saved report, so reopening a report shows the
            // previously written summary.
            Text = reportData.ReportInfo.Summaries;
        }
    }
}
