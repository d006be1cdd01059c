/*
 * Drives a message box that prints one report. Action looks up the configured printer, creates a
 * print job, prints, and shows progress or the error through Info; after a two-second pause it
 * raises Closed. Action runs on whatever thread the caller picks. UpdateInfo and Close move their
 * work onto Dispatcher when called from another thread, so Dispatcher must be assigned before
 * Action runs. Each property setter raises its change event only when the value really changes.
 * The command list starts empty here, and its changes are passed on as CommandsChanged.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    public class ReportPrintMessageBoxController : IActionMessageBoxController
    {
        #region Fields

        private readonly NotificationList<ButtonCommand> _commands;

        private string _info;

        private string _input;

        private bool _showInput;

        private string _title;

        #endregion Fields

        public ReportPrintMessageBoxController(IPrinterProvider printProvider, PrintConfiguration printConfiguration, ReportDocument reportDocument) 
        {
            // Only stored here; the message box host decides when to invoke it.
            this.Action = () =>
            {
                this.UpdateInfo(TranslateHelper.Translate("Printing", true, false));
                try
                {
                    var defaultPrinter = printProvider.GetPrinter(printConfiguration.PrinterName);
                    if (defaultPrinter == null)
                    {
                        // A missing printer becomes an exception so the catch block can show its
                        // own message for it.
                        throw new NoPrinterException(printConfiguration.PrinterName);
                    }
                    var printJob = defaultPrinter.CreatePrintJob(printConfiguration);
                    printJob.PrintReport(reportDocument);
                    this.UpdateInfo(TranslateHelper.Translate("Printed", true, false));
                }
                catch (Exception exception)
                {
                    // Print errors are logged and shown in Info but never rethrown out of Action.
                    Logger.WriteLineError("Print report document error:{0}", exception.Message);
                    if (exception is NoPrinterException)
                    {
                        this.UpdateInfo(TranslateHelper.Translate("NoPrinterWarningText", true, false));
                    }
                    else
                    {
                        this.UpdateInfo(TranslateHelper.Translate("PrintFailed.Report", true, false));
                    }
                }
                finally
                {
                    // Runs after success and failure alike. Sleeping blocks the thread running
                    // Action for two seconds so the last message stays on screen before Closed is
                    // raised.
                    Thread.Sleep(2000);
                    this.Close();
                }
            };

            // The callback passes list changes on as CommandsChanged.
            _commands = new NotificationList<ButtonCommand>(this.CollectionChangedCallback);

            // _showInput already defaults to false, so this assignment raises no ShowInputChanged.
            this.ShowInput = false;
        }

        void UpdateInfo(string info, string title = null)
        {
            // Dereferences Dispatcher, so it must not be null when Action reports progress.
            if (this.Dispatcher.CheckAccess())
            {
                if(!string.IsNullOrEmpty(title))
                {
                    // A null or empty title leaves the current title unchanged; the calls in
                    // Action pass none.
                    this.Title = title;
                }
                this.Info = info;
            }
            else
            {
                // Queues this same method on the dispatcher thread at Background priority. It
                // returns at once, so Info changes later, not before this call ends.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, string>(UpdateInfo), info, title);
            }
        }

        public System.Action Action { get; private set; }

        public event EventHandler Closed;

        public event EventHandler<CollectionChangedArgs<ButtonCommand>> CommandsChanged;

        public event EventHandler InfoChanged;

        public event EventHandler InputChanged;

        public event EventHandler ShowInputChanged;

        public event EventHandler TitleChanged;

        /// <summary>
        /// The interface members are read-only views of the same fields whose public properties
        /// have setters.
        /// </summary>
        System.Action IActionMessageBoxController.Action
        {
            get
            {
                return this.Action;
            }
        }

        #region IMessageBox Members

        IReadableList<ButtonCommand> IActionMessageBoxController.Commands
        {
            get
            {
                return _commands;
            }
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get;
            set;
        }

        string IActionMessageBoxController.Info
        {
            get { return _info; }
        }

        bool IActionMessageBoxController.ShowInput
        {
            get { return _showInput; }
        }

        string IActionMessageBoxController.Title
        {
            get { return _title; }
        }

        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                // Strings compare by value, so setting "Printed" twice in a row raises InfoChanged
                // only once.
                if (_info != value)
                {
                    _info = value;
                    this.OnInfoChanged();
                } 
            }
        }

        public string Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input != value)
                {
                    _input = value;
                    this.OnInputChanged();
                }
            }
        }

        public bool ShowInput
        {
            get
            {
                return _showInput;
            }
            set
            {
                if (_showInput != value)
                {
                    _showInput = value;
                    this.OnShowInputChanged();
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    this.OnTitleChanged();
                }
            }
        }

        protected virtual void OnInfoChanged()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = this.InfoChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnTitleChanged()
        {
            EventHandler handler = this.TitleChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnInputChanged()
        {
            EventHandler handler = this.InputChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnShowInputChanged()
        {
            EventHandler handler = this.ShowInputChanged;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnClosed()
        {
            EventHandler handler = this.Closed;
            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        protected virtual void OnCommandsChanged(CollectionChangedArgs<ButtonCommand> e)
        {
            EventHandler<CollectionChangedArgs<ButtonCommand>> handler = this.CommandsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        private void Close()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.OnClosed();
            }
            else
            {
                // BeginInvoke without a priority queues at Normal, which is above the Background
                // priority that UpdateInfo uses.
                this.Dispatcher.BeginInvoke(new System.Action(this.Close));
            }
        }

        private void CollectionChangedCallback(object sender, CollectionChangedArgs<ButtonCommand> e)
        {
            this.OnCommandsChanged(e);
        }
    }
}
