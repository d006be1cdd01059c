using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Represetns the report title section ViewModel.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ViewModel" />
    public class ReportTitleSectionViewModel : ViewModel
    {
        /// <summary>
        /// Gets or sets the selected title.
        /// </summary>
        /// <value>
        /// The selected title.
        /// </value>
        public string SelectedTitle { get; set; }

        /// <summary>
        /// Gets the titles.
        /// </summary>
        /// <value>
        /// The titles.
        /// </value>
        public IEnumerable<string> Titles { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTitleSectionViewModel"/> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public ReportTitleSectionViewModel(ReportData reportData)
        {
            Description = "ReportTitle";
            // Only null falls back to the first available title; an empty stored title is kept as
            // it is.
            SelectedTitle = reportData.ReportInfo.Title;
            Titles = reportData.Titles;
            if (SelectedTitle == null)
            {
                SelectedTitle = Titles.FirstOrDefault();
            }
        }
    }
}
