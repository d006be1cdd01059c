/*
 * Declares the print service: the current print job, registration of printer providers and lookup
 * of their configurations, and a print dialog whose open or closed state is reported through
 * PrintDialogStatus and its change event. It also covers key-press actions with a key-config
 * change event, and listing and cancelling of jobs queued on printers. PrintDialogStatusEnum names
 * the dialog's two states.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.IO.Print;
using Alsaren.Modules.PrintModule.KeyAction;

namespace Alsaren.Modules.PrintModule
{
    public enum PrintDialogStatusEnum
    {
        Closed,
        Opened,
    }

    public interface IPrintService
    {
        IPrintJob CurrentPrintJob { get; set; }
        event EventHandler<PrintActionTriggeredArgs> PrintActionTriggered;
        event EventHandler<KeyConfigChangedArgs> KeyConfigChanged;
        event EventHandler<PrintDialogStatusChangedArgs> PrintDialogStatusChanged;
        event EventHandler PrintJobStatusUpdated;

        PressKeyAction GetPressKeyAction(String key);
        PrintConfiguration GetPrintConfiguration(string printProvider, string printer);
        IReadableList<IPrinterProvider> PrinterProviders { get; }
        PrintDialogStatusEnum PrintDialogStatus { get; }
        void CheckPrinter(string printName);
        void RegisterProvider(IPrinterProvider provider, bool register = true);
        void ReStartPrintSpoolerService();
        void Terminate();
        void OpenPrintDialog(String name);
        void RegisterMouseBreakerProvider(Func<IDisposable> mouseBreakerProvider);
        ReadOnlyCollection<PrintJobProxy> PrintJobs { get; }
        void CancelPrintJobOnPrinter(PrintJobProxy printJob);
        void CancelAllPrintJobOnPrinter();
    }
}
