/*
 * Mirrors the display list of an AsyncExportQueue as view models. Each ExportStatus is wrapped in
 * an ExportItemViewModel, which copies the job's error prompt, progress and state on the main
 * dispatcher. The wrapper also turns the job's input queries into a PromptMessage and passes the
 * user's answer back through Continue. PatientExportStatusViewModel adds a wrapper for each item
 * the queue adds. For each removed item it disconnects the wrapper and drops it from the working
 * list, first copying it to the failed list if its state is Error. Queue and job events raised off
 * the main thread are queued to the main dispatcher at Background priority before any list or
 * property is touched.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Modules.IO;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;


namespace Alsaren.Presentation.ViewModels.StatusInfoModule
{
    /// <summary>
    /// Immutable title, text and button set for one prompt to the user.
    /// </summary>
    public class PromptMessage
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public MessageBoxButtonEnum Button { get; private set; }

        public PromptMessage(string title, string message, MessageBoxButtonEnum button)
        {
            Title = title;
            Message = message;
            Button = button;
        }
    }

    /// <summary>
    /// Wraps one export job for display and relays the user's answers to it.
    /// </summary>
    public class ExportItemViewModel : ViewModel
    {
        private readonly ExportStatus _item;
        private string _errorPrompt;
        private double _progress;
        private ExportStatus.TransferState _state;
        private bool _waitingInput;

        /// <summary>
        /// The local short time at which this wrapper was created, followed by the job title.
        /// </summary>
        public string Title { get; private set; }

        public string ErrorPrompt
        {
            get { return _errorPrompt; }
            set
            {
                if (_errorPrompt != value)
                {
                    _errorPrompt = value;
                    RaisePropertyChanged(() => ErrorPrompt);
                }
            }
        }

        public bool WaitingInput
        {
            get { return _waitingInput; }
            private set
            {
                if (_waitingInput != value)
                {
                    _waitingInput = value;
                    RaisePropertyChanged(() => WaitingInput);
                }
            }
        }

        public ExportStatus.TransferState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    // WaitingInput is true only while the state is InputRequired; its change is
                    // raised before the State change.
                    WaitingInput = _state == ExportStatus.TransferState.InputRequired;
                    RaisePropertyChanged(() => State);
                }
            }
        }

        public double Progress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged(() => Progress);
                }
            }
        }

        /// <summary>
        /// Replaced on each input query; setting it raises no property-changed event.
        /// </summary>
        public PromptMessage PromptMessage { get; private set; }

        /// <summary>
        /// Yes, No and Cancel are passed on to the job. Any other result throws.
        /// </summary>
        public void Continue(MessageBoxResultExtend result)
        {
            if (result == MessageBoxResultExtend.Yes)
            {
                _item.Continue(WizardButtonEnum.Yes);
            }
            else if (result == MessageBoxResultExtend.No)
            {
                _item.Continue(WizardButtonEnum.No);
            }
            else if (result == MessageBoxResultExtend.Cancel)
            {
                _item.Continue(WizardButtonEnum.Cancel);
            }
            else
            {
                throw new NotSupportedException("Not supported MessageBoxResultExtend value.");
            }
        }

        public ExportItemViewModel(ExportStatus item)
        {
            if (item == null) throw new ArgumentNullException("item");
            _item = item;
            // DateTime.Now is read here, so the time shown is when the wrapper was built.
            Title = string.Format("{0} {1}", DateTime.Now.ToShortTimeString(), _item.Title);

            _item.QueryInput += OnItemQueryInput;
            _item.StateChanged += OnItemStateChanged;
            // Loads the job's current values right away; the handler ignores both arguments, so
            // nulls are enough.
            OnItemStateChanged(null, null);
        }

        private void OnItemStateChanged(object sender, EventArgs eventArgs)
        {
            // On the main thread the copy runs inline; otherwise it is queued. The queued copy
            // reads the job's values when it runs, not when the event was raised.
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                UpdateState();
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(UpdateState));
            }
        }

        private void UpdateState()
        {
            // ErrorPrompt and Progress are copied before State, so both are current when the State
            // and WaitingInput changes are raised.
            ErrorPrompt = _item.ErrorPrompt;
            Progress = _item.Progress;
            State = _item.State;
        }

        private void OnItemQueryInput(object sender, InputEventArgs e)
        {
            // Compared as exact flag sets: Yes|No|Cancel gives YesNoCancel, and Yes|No gives
            // OkOrYesCancelOrNo. Any other set, including a single button, throws.
            if (e.Buttons == (WizardButtonEnum.Yes | WizardButtonEnum.No | WizardButtonEnum.Cancel))
            {
                PromptMessage = new PromptMessage(e.Title, e.Message, MessageBoxButtonEnum.YesNoCancel);
            }
            else if (e.Buttons == (WizardButtonEnum.Yes | WizardButtonEnum.No))
            {
                PromptMessage = new PromptMessage(e.Title, e.Message, MessageBoxButtonEnum.OkOrYesCancelOrNo);
            }
            else
            {
                throw new NotSupportedException("Not supported WizardButtonEnum value.");
            }
        }

        /// <summary>
        /// Detaches both job handlers; the parent calls this when the job leaves the queue's
        /// display list.
        /// </summary>
        public void Disconnect()
        {
            _item.QueryInput -= OnItemQueryInput;
            _item.StateChanged -= OnItemStateChanged;
        }

        /// <summary>
        /// Reference match, used to find the wrapper for a given ExportStatus and the reverse.
        /// </summary>
        public bool Match(ExportStatus item)
        {
            return ReferenceEquals(_item, item);
        }
    }

    /// <summary>
    /// Top-level export status view: working and failed job lists, the job the queue currently
    /// displays, and cancel commands.
    /// </summary>
    public class PatientExportStatusViewModel : ViewModel
    {
        private readonly AsyncExportQueue _exportQueue;
        private readonly ObservableCollection<ExportItemViewModel> _workingItems;
        private readonly ObservableCollection<ExportItemViewModel> _failedItems;
        /// <summary>
        /// Wrapper in the working list for the queue's CurrentDisplay, or null.
        /// </summary>
        private ExportItemViewModel _current;

        public ReadOnlyObservableCollection<ExportItemViewModel> WorkingItems { get; private set; }
        public ReadOnlyObservableCollection<ExportItemViewModel> FailedItems { get; private set; }

        public ExportItemViewModel Current
        {
            get { return _current; }
            private set
            {
                if (!ReferenceEquals(_current, value))
                {
                    _current = value;
                    RaisePropertyChanged(() => Current);
                }
            }
        }

        public Command CancelAll { get; private set; }
        public Command Cancel { get; private set; }
        public Command ClearFailList { get; private set; }

        // constructor
        public PatientExportStatusViewModel(AsyncExportQueue exportQueue)
        {
            if (exportQueue == null) throw new ArgumentNullException("exportQueue");
            _exportQueue = exportQueue;

            // Command handlers delegate to the queue; the lists change only through the queue's
            // events.
            CancelAll = new Command("CanelAll", OnCancelAllExecute);
            Cancel = new Command("Cancel", OnCancelExecute);
            ClearFailList = new Command("ClearFails", OnClearFailListExecute);

            _workingItems = new ObservableCollection<ExportItemViewModel>();
            WorkingItems = new ReadOnlyObservableCollection<ExportItemViewModel>(_workingItems);
            _failedItems = new ObservableCollection<ExportItemViewModel>();
            FailedItems = new ReadOnlyObservableCollection<ExportItemViewModel>(_failedItems);
            ((INotifyPropertyChanged)_failedItems).PropertyChanged += OnItemsCollctionPropertyChanged;
            ((INotifyPropertyChanged)_workingItems).PropertyChanged += OnItemsCollctionPropertyChanged;

            // Subscribes first, then replays the queue's current DisplayItems as a change, so
            // items already present get wrappers.
            exportQueue.DisplayItemsChanged += OnExportQueueDisplayItemsChanged;
            exportQueue.CurrentDisplayChanged += OnExportQueueCurrentDisplayChanged;

            OnExportQueueDisplayItemsChanged(null,
                new CollectionChangedArgs<ExportStatus>(null, exportQueue.DisplayItems.ToList()));
            // The queue must be passed as sender, because the handler casts sender to
            // AsyncExportQueue and reads CurrentDisplay from it.
            OnExportQueueCurrentDisplayChanged(exportQueue, null);
        }

        /// <summary>
        /// Wrappers in the failed list were already disconnected when they left the working list,
        /// so clearing only drops them from view.
        /// </summary>
        private void OnClearFailListExecute(object obj)
        {
            _failedItems.Clear();
        }

        private void OnCancelExecute(object obj)
        {
            // The command parameter must be an ExportItemViewModel. Its job is looked up again in
            // the queue by reference, and nothing happens if the job has already left the display
            // list.
            var viewModel = (ExportItemViewModel) obj;
            ExportStatus status = _exportQueue.DisplayItems.FirstOrDefault(viewModel.Match);
            if (status != null)
            {
                _exportQueue.Cancel(status);
            }
        }

        private void OnCancelAllExecute(object obj)
        {
            _exportQueue.CancelAll();
        }

        /// <summary>
        /// IsVisible is true while either list has at least one item; it reacts to the collections'
        /// Count property changes.
        /// </summary>
        private void OnItemsCollctionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                IsVisible = _workingItems.Count > 0 || _failedItems.Count > 0;
            }
        }

        /// <summary>
        /// Current becomes null when the queue has no CurrentDisplay or no working wrapper matches
        /// it.
        /// </summary>
        private void HandleQueueCurrentDisplayChange(AsyncExportQueue queue)
        {
            ExportItemViewModel newDisplay = null;
            if (queue.CurrentDisplay != null)
            {
                newDisplay = _workingItems.FirstOrDefault(x => x.Match(queue.CurrentDisplay));
            }
            Current = newDisplay;
        }

        private void OnExportQueueCurrentDisplayChanged(object sender, EventArgs e)
        {
            var queue = (AsyncExportQueue)sender;
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                HandleQueueCurrentDisplayChange(queue);
            }
            else
            {
                // The queue is passed as the argument of the queued call.
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                   new Action<AsyncExportQueue>(HandleQueueCurrentDisplayChange), queue);
            }
        }

        /// <summary>
        /// Removals are handled before additions. A removed item with no matching wrapper is
        /// skipped. The Error check uses the state last copied into the wrapper.
        /// </summary>
        private void HandleQueueDisplayItemsChange(CollectionChangedArgs<ExportStatus> e)
        {
            foreach (ExportStatus item in e.RemovedItems)
            {
                for (int i = 0; i < _workingItems.Count; i++)
                {
                    if (_workingItems[i].Match(item))
                    {
                        if (_workingItems[i].State == ExportStatus.TransferState.Error)
                        {
                            _failedItems.Add(_workingItems[i]);
                        }
                        _workingItems[i].Disconnect();
                        _workingItems.RemoveAt(i);
                        break;
                    }
                }
            }
            // One new wrapper per added item, without checking for an existing one.
            foreach (ExportStatus item in e.AddedItems)
            {
                var viewModel = new ExportItemViewModel(item);
                _workingItems.Add(viewModel);
            }
        }

        private void OnExportQueueDisplayItemsChanged(object sender, CollectionChangedArgs<ExportStatus> e)
        {
            // Same marshalling as the state handler: inline on the main thread, otherwise queued
            // at Background priority.
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                HandleQueueDisplayItemsChange(e);
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                   new Action<CollectionChangedArgs<ExportStatus>>(HandleQueueDisplayItemsChange), e);
            }
        }
    }
}
