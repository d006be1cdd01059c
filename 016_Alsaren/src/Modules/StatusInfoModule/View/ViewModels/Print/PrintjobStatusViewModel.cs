/*
 * Decides whether the print-job preview button is shown and which print job it opens. The print
 * service is fetched lazily, and its PrintActionTriggered event drives the state. Each event
 * stores the job and looks up the row and column counts of its format through a private enum. The
 * view is shown only when the job holds some images, but not exactly as many as the layout has
 * cells. Executing the command hands the stored job back to the service as its current job.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.StatusInfoModule.View.ViewModels.Print {
    public class PrintjobStatusViewModel : ViewModel {
        private IPrintService _printService;
        /// <summary>
        /// Resolved on first use and cached. While the service lookup returns null, every access
        /// asks ServiceManager again.
        /// </summary>
        protected IPrintService PrintService {
            get {
                return this._printService ?? (this._printService = ServiceManager.Instance.GetService<IPrintService>());
            }
        }

        public ButtonCommand ShowPrintJobPreviewCommand { get; private set; }

        private IPrintJob _printJob;

        public PrintjobStatusViewModel() {
            // The view starts hidden until a print action reports a job whose layout is only
            // partly filled.
            this.ShowPrintJobPreviewCommand = new ButtonCommand("ShowPrintJobPreview", this.ShowPreview);
            this.PrintService.PrintActionTriggered += this.OnPrintActionTriggered;
            this.IsVisible = false;
        }

        /// <summary>
        /// Makes the job from the last PrintActionTriggered event the service's current job. If no
        /// event has stored one yet, _printJob is still null and that null is assigned.
        /// </summary>
        private void ShowPreview(object o) {
            if (this.PrintService != null) {
                this.PrintService.CurrentPrintJob = _printJob;
            }
        }

        /// <summary>
        /// A null argument changes nothing. A null job hides the view but leaves the previously
        /// stored job in _printJob.
        /// </summary>
        private void OnPrintActionTriggered(object sender, PrintActionTriggeredArgs e) {
            if (e != null && e.PrintJob != null) {
                _printJob = e.PrintJob;
                // The numeric value of the job's format is read under the private enum's names,
                // whose members take their values from the print module's PrintFormat.
                var format = (PrintFormat)e.PrintJob.Format;
                var formatRowCount = GetRowCount(format);
                var formatColumnCount = GetColumnCount(format);

                // Example: ImageAndReport2X3 gives 2 rows by 3 columns, which is 6 cells. A job
                // with 4 images shows the view, and one with 6 or 0 images hides it. A format
                // value outside the enum falls to both defaults, 1 by 1, so any image count above
                // 1 shows it.
                this.IsVisible = formatRowCount * formatColumnCount != e.PrintJob.Images.Count && e.PrintJob.Images.Count != 0;
            }
            if (e != null && e.PrintJob == null) {
                this.IsVisible = false;
            }
        }

        /// <summary>
        /// The print module's layouts (Alsaren.Modules.PrintModule.PrintFormat) under the names this
        /// view model counts their cells by: each name is the layout of the same rows and columns.
        /// </summary>
        private enum PrintFormat
        {
            OriginalImage1X1 = Alsaren.Modules.PrintModule.PrintFormat.Images1X1,
            OriginalImage2X2 = Alsaren.Modules.PrintModule.PrintFormat.Images1X2,
            OriginalImage4X4 = Alsaren.Modules.PrintModule.PrintFormat.Images1X3,
            ImageAndReport1X2 = Alsaren.Modules.PrintModule.PrintFormat.Images2X1,
            ImageAndReport2X2 = Alsaren.Modules.PrintModule.PrintFormat.Images2X2,
            ImageAndReport2X3 = Alsaren.Modules.PrintModule.PrintFormat.Images2X3,
            ImageAndReport2X21X2Report = Alsaren.Modules.PrintModule.PrintFormat.Images3X1,
            ImageAndReport2X31X3Report = Alsaren.Modules.PrintModule.PrintFormat.Images3X3,
            ImageAndReport3X2 = Alsaren.Modules.PrintModule.PrintFormat.Images3X4,
            ImageAndReport3X3 = Alsaren.Modules.PrintModule.PrintFormat.Images3X5,
            ImageAndReport1X2Report3 = Alsaren.Modules.PrintModule.PrintFormat.Images3X2,
            ImageAndReport1X2Report4 = Alsaren.Modules.PrintModule.PrintFormat.ImageOnlyA42X3,
            ImageAndReport2X1Report4 = Alsaren.Modules.PrintModule.PrintFormat.ImageOnly6R2X3,
            ImageAndReport1X2Report6 = Alsaren.Modules.PrintModule.PrintFormat.ImageOnlyS8R2X4,
        }

        /// <summary>
        /// Row counts keyed by the private enum's member. Values not listed count as one row.
        /// </summary>
        private int GetRowCount(PrintFormat format) {
            switch (format) {
                case PrintFormat.OriginalImage1X1:
                case PrintFormat.OriginalImage2X2:
                case PrintFormat.OriginalImage4X4:
                    return 1;
                case PrintFormat.ImageAndReport1X2:
                case PrintFormat.ImageAndReport2X2:
                case PrintFormat.ImageAndReport2X3:
                    return 2;
                case PrintFormat.ImageAndReport2X21X2Report:
                case PrintFormat.ImageAndReport2X31X3Report:
                case PrintFormat.ImageAndReport3X2:
                case PrintFormat.ImageAndReport3X3:
                case PrintFormat.ImageAndReport1X2Report3:
                case PrintFormat.ImageAndReport1X2Report4:
                case PrintFormat.ImageAndReport2X1Report4:
                    return 3;
                case PrintFormat.ImageAndReport1X2Report6:
                    return 4;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Column counts, multiplied with GetRowCount to give the cell count. For example,
        /// ImageAndReport3X3 yields 3 rows by 5 columns, which is 15 cells. Values not listed count
        /// as one column.
        /// </summary>
        private int GetColumnCount(PrintFormat format) {
            switch (format) {
                case PrintFormat.OriginalImage1X1:
                case PrintFormat.ImageAndReport1X2:
                case PrintFormat.ImageAndReport2X21X2Report:
                    return 1;

                case PrintFormat.OriginalImage2X2:
                case PrintFormat.ImageAndReport2X2:
                case PrintFormat.ImageAndReport1X2Report3:
                case PrintFormat.ImageAndReport1X2Report4:
                case PrintFormat.ImageAndReport1X2Report6:
                case PrintFormat.ImageAndReport2X1Report4:
                    return 2;

                case PrintFormat.OriginalImage4X4:
                case PrintFormat.ImageAndReport2X3:
                case PrintFormat.ImageAndReport2X31X3Report:
                    return 3;

                case PrintFormat.ImageAndReport3X2:
                    return 4;

                case PrintFormat.ImageAndReport3X3:
                    return 5;

                default:
                    return 1;
            }
        }
    }
}
