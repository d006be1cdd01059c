using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;


namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// Represents the report image tab control ViewModel.
    /// </summary>
    /// <seealso cref="Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.TabControlViewModel" />
    ///  <seealso cref="Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces.ISelectReportImagesPageViewModel" />
    public class ReportImageTabControlViewModel : TabControlViewModel,  ISelectReportImagesPageViewModel
    {
        /// <summary>
        /// Gets the local images.
        /// </summary>
        /// <value>
        /// The local images.
        /// </value>
        public LocalImageTabItemViewModel LocalImages { get; private set; }

        /// <summary>
        /// Gets the remote images.
        /// </summary>
        /// <value>
        /// The remote images.
        /// </value>
        public RemoteImageTabItemViewModel RemoteImages { get; private set; }

        /// <summary>
        /// Gets the Obstetrics graphes.
        /// </summary>
        /// <value>
        /// The Obstetrics graphes.
        /// </value>
        public OBGraphTabItemViewModel OBGraphes { get; private set; }

        /// <summary>
        /// Gets the worksheets.
        /// </summary>
        /// <value>
        /// The worksheets.
        /// </value>
        public WorksheetTabItemViewModel Worksheets { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportImageTabControlViewModel" /> class.
        /// </summary>
        /// <param name="reportData">The report data.</param>
        public ReportImageTabControlViewModel(ReportData reportData)
        {
            // Each tab is built from the same report data, so selections made in any tab act on
            // one shared report.
            LocalImages = new LocalImageTabItemViewModel(reportData);
            RemoteImages = new RemoteImageTabItemViewModel(reportData);
            OBGraphes = new OBGraphTabItemViewModel(reportData);
            Worksheets = new WorksheetTabItemViewModel(reportData);
            // The order of insertion sets the tab order: local images, remote images, obstetric
            // graphs and then worksheets.
            TabItems.Add(LocalImages);
            TabItems.Add(RemoteImages);
            TabItems.Add(OBGraphes);
            TabItems.Add(Worksheets);
        }
    }
}
