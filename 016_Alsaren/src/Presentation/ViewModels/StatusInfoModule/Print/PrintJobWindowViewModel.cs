/*
 * Backs the print job list dialog. It mirrors the print service's jobs as PrintJobDetailViewModel
 * items and rebuilds the whole collection on every status update. Its commands cancel all jobs or
 * hide the dialog. Both commands share one can-execute rule, enabled only while the list is
 * non-empty, and are queried again after each rebuild.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.IO.Print;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.MessageService;

namespace Alsaren.Presentation.ViewModels.StatusInfoModule.Print
{
    public class PrintJobWindowViewModel : ViewModel
    {
        private readonly IPrintService _printService;
        private readonly IMainWindowManager _mainWindowManager;
        /// <summary>
        /// New detail view models are created on each rebuild, so a job's per-item cancel state
        /// does not carry over across updates.
        /// </summary>
        public ObservableCollection<PrintJobDetailViewModel> PrintJobs { get; private set; }
        //For cancel all job
        public ButtonCommand CancelAllPrintJob { get; private set; }
        //For hide window
        public ButtonCommand HideWindow { get; private set; }

        public string PrintJobHintDetail
        {
            get
            {
                return TranslateHelper.Translate("PrintJobHintDetail");
            }
        }

        public PrintJobWindowViewModel()
        {
            _printService = ServiceManager.Instance.GetService<IPrintService>();
            _mainWindowManager = ServiceManager.Instance.GetService<IMainWindowManager>();
            PrintJobs = new ObservableCollection<PrintJobDetailViewModel>();
            if (_printService != null)
            {
                _printService.PrintJobStatusUpdated+=PrintServiceOnPrintJobStatusUpdated;
                // Jobs present at construction are loaded at once; later changes arrive through
                // the status update handler.
                foreach (PrintJobProxy printJobProxy in _printService.PrintJobs)
                {
                    PrintJobs.Add(new PrintJobDetailViewModel(printJobProxy, _printService));
                }
            }
            CancelAllPrintJob = new ButtonCommand("CancelAllPrintJobs", OnCancelAllPrintJob, OnCanCancelAllPrintJob);
            // HideWindow uses the cancel-all predicate as well, so with no jobs the hide button is
            // disabled too.
            HideWindow = new ButtonCommand("HideWindow", OnHideWindow, OnCanCancelAllPrintJob);
        }

        private void OnHideWindow(object args)
        {
            if (_mainWindowManager != null)
            {
                // Clears the main window's Maximum flag, then closes the dialog opened under the
                // "PrintJobList" key; without a window manager nothing happens.
                _mainWindowManager.Maximum = false;
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageBoxService != null )
                {
                    messageBoxService.CloseMessageBox("PrintJobList");
                }
            }
        }

        private bool OnCanCancelAllPrintJob(object args)
        {
            return PrintJobs.Count>0;
        }

        private void OnCancelAllPrintJob(object args)
        {
            if (_printService!=null)
            {
                // The list is not changed here; it is refreshed when the service raises its next
                // status update.
                _printService.CancelAllPrintJobOnPrinter();
            }
        }

        private void PrintServiceOnPrintJobStatusUpdated(object sender, EventArgs eventArgs)
        {
            // Full rebuild: every item is replaced instead of matching jobs one by one.
            PrintJobs.Clear();
            if (_printService!=null)
            {
                foreach (PrintJobProxy printJobProxy in _printService.PrintJobs)
                {
                    PrintJobs.Add(new PrintJobDetailViewModel(printJobProxy,_printService));
                }
            }
            // Queries both commands again so they follow the new count.
            CancelAllPrintJob.RaiseCanExecuteChanged();
            HideWindow.RaiseCanExecuteChanged();
        }
    }
}
