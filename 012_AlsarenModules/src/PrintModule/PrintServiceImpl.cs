/*
 * Keeps the printer providers (the local one added at construction), the job a print key is
 * filling, the key actions read from the system settings, and a snapshot of the jobs in the local
 * spooler's queues. Setting CurrentPrintJob raises PrintActionTriggered; GetPressKeyAction hooks
 * each key's setting once so later edits raise KeyConfigChanged. CheckPrinter replaces one
 * printer's entries in the shared job list under _printJobsLocker and then raises
 * PrintJobStatusUpdated; the cancel methods cancel in the spooler first and then call
 * CheckPrinter. Spooler and dialog failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.ServiceProcess;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.IO.Print;
using Alsaren.Modules.IO.RemotePrintService;
using Alsaren.Modules.PrintModule.KeyAction;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.PrintModule
{
    /// <summary>
    /// The print service: the printer providers (the local printers from the start, the DICOM
    /// printers from the DICOM service), the print job being filled, the print and store key
    /// actions of the system settings, and the jobs waiting in the printers' queues.
    /// </summary>
    public class PrintServiceImpl : IPrintService
    {
        private const string PrintTaskManagerName = "Print";

        private readonly NotificationList<IPrinterProvider> _printerProviders = new NotificationList<IPrinterProvider>();
        /// <summary>
        /// Keys whose setting already has a ValueChanged handler, so a key asked for again is not
        /// hooked twice.
        /// </summary>
        private readonly HashSet<string> _watchedKeys = new HashSet<string>();
        private readonly object _printJobsLocker = new object();
        /// <summary>
        /// Replaced as a whole rather than edited in place; reads and writes go through
        /// _printJobsLocker.
        /// </summary>
        private List<PrintJobProxy> _printJobs = new List<PrintJobProxy>();
        private IPrintJob _currentPrintJob;
        private Func<IDisposable> _mouseBreakerProvider;

        public event EventHandler<PrintActionTriggeredArgs> PrintActionTriggered;
        public event EventHandler<KeyConfigChangedArgs> KeyConfigChanged;
        public event EventHandler<PrintDialogStatusChangedArgs> PrintDialogStatusChanged;
        public event EventHandler PrintJobStatusUpdated;

        /// <summary>
        /// Must register the builders before any GetPressKeyAction call, since the setting strings
        /// are read back through them.
        /// </summary>
        public PrintServiceImpl()
        {
            // The key settings are read back through these builders, under the names the actions
            // and configurations are written with.
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new PrintActionBuilder());
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new StoreActionBuilder());
            KeyActionSerilizeHelper.RegisterKeyActionBuilder(new DoNothingActionBuilder());
            KeyActionSerilizeHelper.RegisterPrintConfigurationBuilder(new PrintConfigurationBuilder());
            KeyActionSerilizeHelper.RegisterStoreConfigurationBuilder(new StoreConfigurationBuilder());

            RegisterProvider(new LocalPrinterProvider());
        }

        /// <summary>
        /// The job a print key is filling; setting it tells the listeners that a print was triggered.
        /// </summary>
        public IPrintJob CurrentPrintJob
        {
            get { return _currentPrintJob; }
            // No equality check: each set raises PrintActionTriggered, even with the same job or
            // null.
            set
            {
                _currentPrintJob = value;
                var handler = PrintActionTriggered;
                if (handler != null) handler(this, new PrintActionTriggeredArgs(value));
            }
        }

        public IReadableList<IPrinterProvider> PrinterProviders
        {
            get { return _printerProviders; }
        }

        public PrintDialogStatusEnum PrintDialogStatus { get; private set; }

        public ReadOnlyCollection<PrintJobProxy> PrintJobs
        {
            get
            {
                lock (_printJobsLocker)
                {
                    // Copies under the lock, so a caller holds a snapshot that a later
                    // CheckPrinter does not change.
                    return _printJobs.ToList().AsReadOnly();
                }
            }
        }

        /// <summary>
        /// The action of the key: its system setting (a string parameter named as the key) read back
        /// into an action; a key with no setting does nothing. A later change of the setting raises
        /// KeyConfigChanged.
        /// </summary>
        public PressKeyAction GetPressKeyAction(string key)
        {
            var settingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // A missing setting manager, an unknown key and a parameter that is not a
            // StringParameter all end in the null branch below.
            var parameter = settingManager == null ? null : settingManager.Parameters.TryGetItem(key) as StringParameter;
            if (parameter == null)
            {
                // No handler is attached on this path, so a setting that shows up later raises no
                // KeyConfigChanged until the key is asked for again.
                return KeyActionSerilizeHelper.GenerateKeyActionFromSysSettingString(null);
            }
            lock (_watchedKeys)
            {
                // HashSet.Add returns false for a key already present, so the handler is attached
                // once per key however often the key is asked for.
                if (_watchedKeys.Add(key))
                {
                    parameter.ValueChanged += (sender, e) =>
                    {
                        var handler = KeyConfigChanged;
                        if (handler != null) handler(this, new KeyConfigChangedArgs(key));
                    };
                }
            }
            return KeyActionSerilizeHelper.GenerateKeyActionFromSysSettingString(parameter.Value);
        }

        public PrintConfiguration GetPrintConfiguration(string printProvider, string printer)
        {
            var provider = _printerProviders.FirstOrDefault(x => x.ProviderName == printProvider);
            // Null when no provider has that name; the first provider with a matching name wins.
            return provider == null ? null : provider.GetDefaultConfiguration(printer);
        }

        public void RegisterProvider(IPrinterProvider provider, bool register = true)
        {
            if (provider == null) return;
            if (register)
            {
                // The Contains check keeps a provider from being listed twice; a null provider is
                // ignored above, and register false removes it instead.
                if (!_printerProviders.Contains(provider)) _printerProviders.Add(provider);
            }
            else
            {
                _printerProviders.Remove(provider);
            }
        }

        /// <summary>
        /// Reads the jobs waiting in the printer's queue again and reports them.
        /// </summary>
        public void CheckPrinter(string printName)
        {
            try
            {
                var jobs = RetrievePrintJobs(printName);
                lock (_printJobsLocker)
                {
                    // Keeps other printers' jobs and swaps this printer's for the fresh ones,
                    // appended at the end; e.g. [A1, A2, B1] checked for A returning [A3] becomes
                    // [B1, A3].
                    _printJobs = _printJobs.Where(x => x.PrinterName != printName).Concat(jobs).ToList();
                }
            }
            catch (Exception e)
            {
                // If the queue read fails, the old entries stay as they were, yet the event below
                // is still raised.
                Logger.WriteLineError("Check printer {0} failed: {1}", printName, e.Message);
            }
            var handler = PrintJobStatusUpdated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void CancelPrintJobOnPrinter(PrintJobProxy printJob)
        {
            if (printJob == null) return;
            CancelJobs(printJob.PrinterName, new[] { printJob });
            // Reads the queue again so the list drops the cancelled job.
            CheckPrinter(printJob.PrinterName);
        }

        public void CancelAllPrintJobOnPrinter()
        {
            // Grouped from the PrintJobs snapshot, so the CheckPrinter calls inside the loop do
            // not change what is iterated.
            foreach (var printer in PrintJobs.GroupBy(x => x.PrinterName).ToList())
            {
                CancelJobs(printer.Key, printer);
                CheckPrinter(printer.Key);
            }
        }

        public void ReStartPrintSpoolerService()
        {
            try
            {
                using (var spooler = new ServiceController("Spooler"))
                {
                    // Stop is skipped when already stopped; each WaitForStatus throws after 30
                    // seconds without the status, which the catch logs.
                    if (spooler.Status != ServiceControllerStatus.Stopped)
                    {
                        spooler.Stop();
                        spooler.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                    spooler.Start();
                    spooler.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Restart print spooler failed: {0}", e.Message);
            }
        }

        /// <summary>
        /// The print service's dialog for the printer; the mouse is held while it is open.
        /// </summary>
        public void OpenPrintDialog(string name)
        {
            // Opened is raised before the dialog and Closed in finally, so listeners see Closed
            // even when opening fails.
            SetPrintDialogStatus(PrintDialogStatusEnum.Opened);
            try
            {
                // Without a registered provider the using gets null, which C# allows and skips at
                // dispose; the mouse is held only while the client call lasts.
                using (_mouseBreakerProvider == null ? null : _mouseBreakerProvider())
                using (var client = new PrinteSeriviceClient())
                {
                    client.OpenPrintDialog(name);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Open print dialog of {0} failed: {1}", name, e.Message);
            }
            finally
            {
                SetPrintDialogStatus(PrintDialogStatusEnum.Closed);
            }
        }

        public void RegisterMouseBreakerProvider(Func<IDisposable> mouseBreakerProvider)
        {
            _mouseBreakerProvider = mouseBreakerProvider;
        }

        /// <summary>
        /// Ends the print jobs still queued on the print task thread.
        /// </summary>
        public void Terminate()
        {
            // Closes the task manager named Print through the factory.
            TaskManagerFactory.Instance.CloseTaskManager(PrintTaskManagerName, true);
        }

        private void SetPrintDialogStatus(PrintDialogStatusEnum status)
        {
            PrintDialogStatus = status;
            var handler = PrintDialogStatusChanged;
            if (handler != null) handler(this, new PrintDialogStatusChangedArgs(status));
        }

        private static void CancelJobs(string printName, IEnumerable<PrintJobProxy> printJobs)
        {
            try
            {
                // Any failing step, such as a job no longer in the queue, leaves the rest of that
                // printer's jobs uncancelled; the error is logged.
                using (var server = new LocalPrintServer())
                using (var queue = FindQueue(server, printName))
                {
                    foreach (var printJob in printJobs)
                    {
                        queue.GetJob(printJob.JobIdentifier).Cancel();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Cancel print jobs on {0} failed: {1}", printName, e.Message);
            }
        }

        private static List<PrintJobProxy> RetrievePrintJobs(string printName)
        {
            using (var server = new LocalPrintServer())
            using (var queue = FindQueue(server, printName))
            {
                // Refresh reloads the queue's properties before its jobs are listed.
                queue.Refresh();
                return queue.GetPrintJobInfoCollection().Select(x => new PrintJobProxy(x, printName)).ToList();
            }
        }

        /// <summary>
        /// The queue of a local or connected network printer, by the full name the device manager
        /// lists printers with.
        /// </summary>
        private static PrintQueue FindQueue(LocalPrintServer server, string printName)
        {
            // First throws when no queue has the name; every caller catches it and logs it.
            return server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                         .First(x => x.FullName == printName);
        }
    }
}
