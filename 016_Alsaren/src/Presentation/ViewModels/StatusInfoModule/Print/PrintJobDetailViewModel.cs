/*
 * Presents one print job to the view: printer name, job id, a translated status and a Cancel
 * command. Status takes the first true flag in a fixed order (blocked, completed, deleted,
 * printing, error, offline, deleting) and falls back to Unknown; that key is passed through
 * TranslateHelper. Cancel asks the print service to cancel this job and then disables itself.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.IO.Print;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Presentation.ViewModels.StatusInfoModule.Print
{
    public class PrintJobDetailViewModel : ViewModel
    {
        private readonly PrintJobProxy _printJob;
        private readonly IPrintService _printService;
        private bool _canCancel;

        public string PrinterName
        {
            get { return _printJob.PrinterName; }
        }

        /// <summary>
        /// Recomputed on every read. A job that is both blocked and printing shows as IsBlocked,
        /// because the first true flag wins.
        /// </summary>
        public string Status
        {
            get
            {
                var result = "Unknown";
                if (_printJob.IsBlocked)
                {
                    result = "IsBlocked";
                }
                else if (_printJob.IsCompleted)
                {
                    result = "IsCompleted";
                }
                else if (_printJob.IsDeleted)
                {
                    result = "IsDeleted";
                }
                else if (_printJob.IsPrinting)
                {
                    result = "IsPrinting";
                }
                else if (_printJob.IsInError)
                {
                    result = "IsInError";
                }
                else if (_printJob.IsOffline)
                {
                    result = "IsOffline";
                }
                else if (_printJob.IsDeleting)
                {
                    result = "IsDeleting";
                }
                return TranslateHelper.Translate(result);

            }
        }

        public int JobIdentifier
        {
            get { return _printJob.JobIdentifier; }
        }

        //For Cancel task
        public ButtonCommand Cancel { get; private set; }

        public PrintJobDetailViewModel(PrintJobProxy printJob, IPrintService printService)
        {
            // Both arguments must be non-null; they are validated before anything is stored.
            Validator.CheckArgumentNotNull(printJob, "printJob");
            Validator.CheckArgumentNotNull(printService, "printService");
            this._printJob = printJob;
            Cancel = new ButtonCommand("CancelPrintJobs",OnCancel,OnCanCancel);
            _printService = printService;
            _canCancel = true;
        }


        private void OnCancel(object args)
        {
            if (_printService != null && _printJob != null)
            {
                _printService.CancelPrintJobOnPrinter(_printJob);
                // One-shot: after a cancel request the command stays disabled for this view model,
                // and RaiseCanExecuteChanged makes the button query again.
                _canCancel = false;
                Cancel.RaiseCanExecuteChanged();
            }
        }

        private bool OnCanCancel(object args)
        {
            // Also disabled while the job is deleting; that flag is read only when the command is
            // queried.
            return _canCancel && !_printJob.IsDeleting;
        }
    }
}
