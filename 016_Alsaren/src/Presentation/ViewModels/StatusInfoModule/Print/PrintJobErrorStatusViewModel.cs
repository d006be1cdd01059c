/*
 * Shows a print warning when any queued print job has waited too long. The view model subscribes
 * to the print service's status updates at construction. On each update it looks up network
 * printers by full name to choose between the network timeout (default 30 seconds) and the local
 * timeout (default 4 seconds), both read from the PrintService resource section. It is visible
 * only while at least one job's submission time is older than its timeout, and the first such job
 * is logged. ShowOtherWindow opens the job list dialog backed by a new PrintJobWindowViewModel.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Presentation.ViewModels.StatusInfoModule.Print
{

    public class PrintJobErrorStatusViewModel : ViewModel
    {
        private readonly IPrintService _printService;
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Timeouts in seconds, used as negative offsets from the current time.
        /// </summary>
        private readonly int _localPrinterTimeout;
        private readonly int _networkPrinterTimeout;

        // For show other window
        public ButtonCommand ShowOtherWindow { get; private set; }

        public string PrintJobHint
        {
            get
            {
                return TranslateHelper.Translate("PrintJobHint");
            }
        }

        public PrintJobErrorStatusViewModel()
        {
            ShowOtherWindow = new ButtonCommand("ShowOtherWindow", OnShowOtherWindow);
            _deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            _printService = ServiceManager.Instance.GetService<IPrintService>();
            if (_printService != null)
            {
                _printService.PrintJobStatusUpdated += PrintServiceOnPrintJobStatusUpdated;
            }
            _localPrinterTimeout = ResourceManager.GetValue("PrintService", "LocalPrinterTimeout", 4);
            _networkPrinterTimeout = ResourceManager.GetValue("PrintService", "NetworkPrinterTimeout", 30);
            // Hidden until a status update finds an overdue job.
            IsVisible = false;
        }

        private void OnShowOtherWindow(object args)
        {
            // A new window view model on each click, loaded with the jobs current at that moment.
            // The dialog key "PrintJobList" is the same key PrintJobWindowViewModel uses to close
            // it.
            var printJobWindowViewModel = new PrintJobWindowViewModel();
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (messageBoxService != null)
            {
                messageBoxService.ShowMessageBoxEx("PrintJobList",
                    printJobWindowViewModel,
                    "PrintJob.Errors.Config",
                    null,
                    (System.Windows.Media.Brush)Application.Current.Resources["Archive.ListHeader.Background"],
                    MessageBoxButtonEnum.Close,
                    Application.Current.MainWindow);
            }
        }

        private void PrintServiceOnPrintJobStatusUpdated(object sender, EventArgs eventArgs)
        {
            // Defaults to hidden, so a missing service, a null job list or an empty one hides the
            // warning.
            var showInfo = false;
            //检查作业是否超时
            if (_printService!=null && _printService.PrintJobs != null && _printService.PrintJobs.Count>0)
            {
                //查找网络打印机列表
                IReadableList<Printer> networkPrinters = new NotificationList<Printer>();
                // Without a device manager the printer list stays empty, and every job uses the
                // local timeout.
                if (_deviceManager != null)
                {
                    networkPrinters = _deviceManager.RetrievePrinters(PrinterType.NetworkPrinter);
                }
                foreach (var printJobProxy in _printService.PrintJobs)
                {
                    //查看是否有超时的作业
                    bool timeout;
                    // string.Equals compares ordinally and case-sensitively the printer's full
                    // name and the job's printer name.
                    if (networkPrinters.Any(x => string.Equals(x.FullName, printJobProxy.PrinterName)))
                    {
                        // Both sides are converted to local time. With the 30 second network
                        // timeout, a job submitted 35 seconds ago is overdue and one submitted 20
                        // seconds ago is not.
                        timeout = printJobProxy.TimeJobSubmitted.ToLocalTime() < DateTime.Now.AddSeconds( 0 - _networkPrinterTimeout).ToLocalTime();//超时的时间
                    }
                    else
                    {
                        timeout = printJobProxy.TimeJobSubmitted.ToLocalTime() < DateTime.Now.AddSeconds(0 - _localPrinterTimeout).ToLocalTime();
                    }
                    if (timeout)
                    {
                        Logger.WriteLineError("Print job exist for long time, PrintName is {0}",printJobProxy.PrinterName);
                        showInfo = true;
                        // One overdue job is enough; the loop stops, so only that job is logged.
                        break;
                    }
                }
            }
            //超时的作业存在
            IsVisible = showInfo;
        }
    }
}
