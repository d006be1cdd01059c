/*
 * Exposes the state of a VTissueWindowServiceImpl to a window and forwards loading and cancelling
 * to it. Most properties read straight through to the service. The service's PropertySetChanged
 * event carries the changed property's name as its sender, and that name is re-raised as a
 * property change. Loading the window queues the service's load work at Background priority.
 * Cancel aborts that work if it is still queued and then flags and notifies the service.
 */
namespace Alsaren.Services.UIService.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.ViewModels;

    public class VTissueViewModel : ViewModel
    {
        private readonly VTissueWindowServiceImpl _vTissueWindowServiceImpl;

        private DispatcherOperation _dispatcherOperation;

        /// <summary>
        /// Gets CancelCommand.
        /// </summary>
        public ButtonCommand CancelCommand { get; set; }

        /// <summary>
        /// Gets the CompleteMessage.
        /// </summary>
        public string CompleteMessage => _vTissueWindowServiceImpl.CompleteMessage;

        /// <summary>
        /// Gets or sets the CountDown.
        /// </summary>
        public int CountDown { get { return _vTissueWindowServiceImpl.CountDown; } set { _vTissueWindowServiceImpl.CountDown = value; } }

        /// <summary>
        /// Gets a value indicating whether IsBusy.
        /// </summary>
        public bool IsBusy => _vTissueWindowServiceImpl.IsBusy;

        /// <summary>
        /// Gets a value indicating whether IsOpen.
        /// </summary>
        public bool IsOpen => _vTissueWindowServiceImpl.IsOpen;

        /// <summary>
        /// Gets the Message.
        /// </summary>
        public string Message => _vTissueWindowServiceImpl.Message;

        /// <summary>
        /// Gets the ProgressValue.
        /// </summary>
        public int? ProgressValue => _vTissueWindowServiceImpl.ProgressValue;

        /// <summary>
        /// Gets the Title.
        /// </summary>
        public string Title => _vTissueWindowServiceImpl.Title;

        /// <summary>
        /// Initializes a new instance of the <see cref="VTissueViewModel"/> class.
        /// </summary>
        public VTissueViewModel(VTissueWindowServiceImpl vTissueWindowServiceImpl)
        {
            if (vTissueWindowServiceImpl == null)
            {
                throw new NullReferenceException("VTissueWindowServiceImpl Can not be Null");
            }

            _vTissueWindowServiceImpl = vTissueWindowServiceImpl;
            // Resets the flag, so reusing a service does not start out with a cancel request left
            // from an earlier window.
            _vTissueWindowServiceImpl.IsCancelRequest = false;
            _vTissueWindowServiceImpl.PropertySetChanged += BusyProgressServicePropertySetChanged;

            CancelCommand = new ButtonCommand("Cancel", OnExecuteCancelCommand, OnCanExecuteCancelCommand)
                {
                    Description = "Cancel",
                    IsEnabled = true
                };
        }

        public void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The operation is kept so that Cancel can abort it while it is still waiting in the
            // queue.
            _dispatcherOperation = ServiceManager.MainDispatcher.BeginInvoke(
                new Action(() => _vTissueWindowServiceImpl.InvokeOnWindowLoad()),
                DispatcherPriority.Background);
        }

        /// <summary>
        /// Cancel is only available while the service is busy. Changes to IsOpen or IsBusy make the
        /// command re-query this.
        /// </summary>
        private bool OnCanExecuteCancelCommand(object e)
        {
            return _vTissueWindowServiceImpl.IsBusy;
        }

        private void OnExecuteCancelCommand(object e)
        {
            if (_dispatcherOperation != null)
            {
                // Abort only removes an operation that is still pending. One that has already run
                // or is running is not affected.
                _dispatcherOperation.Abort();
                _dispatcherOperation = null;
            }

            // The flag is set before InvokeOnCancel, so handlers of the cancel see IsCancelRequest
            // as true.
            _vTissueWindowServiceImpl.IsCancelRequest = true;
            _vTissueWindowServiceImpl.InvokeOnCancel(EventArgs.Empty);
        }

        private void BusyProgressServicePropertySetChanged(object sender, EventArgs e)
        {
            // The sender is treated as a property name. For example, a sender of "IsBusy"
            // refreshes CancelCommand's can-execute state and then raises
            // PropertyChanged("IsBusy").
            var propertyName = sender.ToString();
            if (propertyName.Equals("IsOpen") || propertyName.Equals("IsBusy"))
            {
                // Invoke runs the refresh on the main dispatcher and waits for it to finish before
                // the property change below is raised.
                ServiceManager.MainDispatcher.Invoke(
                    new Action(
                        () => CancelCommand.RaiseCanExecuteChanged()));
            }

            RaisePropertyChanged(propertyName);
        }
    }
}
