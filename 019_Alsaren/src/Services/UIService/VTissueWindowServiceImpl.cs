/*
 * Drives a progress window bound to this service instance. Setting IsOpen to true builds that
 * window through the factory and shows it modally; setting it to false closes it. Property setters
 * raise the internal PropertySetChanged event with the property name as sender. When IsBusy falls
 * to false (set directly, through CancelCompleted, or when ProgressValue reaches 100), Completed
 * fires and AutoCloseTimer starts. The timer counts CountDown down once a second, then resets it
 * to 3 and sets IsOpen to false, which closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Services;

namespace Alsaren.Services.UIService
{
    public class VTissueWindowServiceImpl : IVTissueWindowService
    {
        private readonly Func<VTissueWindowServiceImpl, Window> _vTissueWindowFactory;

        /// <summary>
        /// One-second timer that runs the countdown and finally closes the window; its Tick is
        /// wired in the constructor.
        /// </summary>
        internal readonly DispatcherTimer AutoCloseTimer;
        /// <summary>
        /// Seconds left before auto-close; the timer puts it back to 3 after each close.
        /// </summary>
        private int _countdown = 3;
        private string _completeMessage;
        private bool _isBusy;
        private bool _isOpen;
        private string _message = string.Empty;
        private Window _partialWindow;
        /// <summary>
        /// When the window opens, it is reset to 0 only if it already has a value, so null survives
        /// an open; closing always sets it to 0.
        /// </summary>
        private int? _progressValue = 0;
        private string _title;

        public event EventHandler Completed;

        public event EventHandler OnCancel;

        public event EventHandler OnWindowLoaded;

        internal event EventHandler PropertySetChanged;

        public string CompleteMessage
        {
            get { return _completeMessage; }
            set
            {
                _completeMessage = value;
                OnPropertySetChanged("CompleteMessage");
            }
        }

        public int CountDown
        {
            get { return _countdown; }
            set
            {
                _countdown = value;
                OnPropertySetChanged("CountDown");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Only a real change raises Completed, so setting false twice fires it once.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertySetChanged("IsBusy");
                    if (_isBusy == false)
                    {
                        // throw event of Completed for consumers  TFS 3425
                        if (Completed != null)
                        {
                            Completed(this, EventArgs.Empty);
                        }
                        // in case IsOpen not called, but call StartCountDown action
                        AutoCloseTimer.Start();
                    }
                    // Starting the timer here means the window also auto-closes when only IsBusy
                    // is cleared and IsOpen is never set to false.
                    Logger.WriteLineVerbose("IsBusy changed to {0}", _isBusy);
                }
            }
        }

        /// <summary>
        /// CancelCompleted reads this flag to choose its message and then clears it.
        /// </summary>
        public bool IsCancelRequest { get; internal set; }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen != value)
                {
                    _isOpen = value;
                    // Opening makes the service busy and closing makes it idle. Because the timer
                    // only closes once IsBusy is already false, that close does not fire Completed
                    // a second time.
                    IsBusy = value;
                    OnPropertySetChanged("IsOpen");
                    Logger.WriteLineInfo("VTissueWindowService IsOpen changed to {0}", _isOpen);

                    // Runs last because opening blocks in ShowDialog: the setter does not return
                    // until the window closes.
                    OnIsOpenChanged();
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertySetChanged("Message");
                }
            }
        }

        public int? ProgressValue
        {
            get { return _progressValue; }
            set
            {
                if (_progressValue != value)
                {
                    _progressValue = value;
                    // Any value of 100 or more ends the busy state. With 99 nothing happens; with
                    // 100 or 120, Completed fires before the ProgressValue notification.
                    if (_progressValue.HasValue && _progressValue.Value >= 100)
                    {
                        IsBusy = false;
                    }
                    OnPropertySetChanged("ProgressValue");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertySetChanged("Title");
            }
        }


        public VTissueWindowServiceImpl(Func<VTissueWindowServiceImpl, Window> vTissueWindowFactory)
        {
            if (vTissueWindowFactory == null)
            {
                throw new ArgumentNullException("vTissueWindowFactory");
            }
            _vTissueWindowFactory = vTissueWindowFactory;
            IsCancelRequest = false;

            // With CountDown at 3, the ticks at 1 s, 2 s and 3 s each refresh CompleteMessage and
            // decrement the count to 2, 1 and 0. The fourth tick stops the timer, restores 3 and
            // closes the window, about four seconds after the start.
            AutoCloseTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1.0)};
            AutoCloseTimer.Tick += (sender, e) =>
            {
                if (CountDown > 0)
                {
                    OnPropertySetChanged("CompleteMessage");
                    CountDown--;
                }
                else
                {
                    AutoCloseTimer.Stop();
                    CountDown = 3;
                    IsOpen = false;
                }
            };
            // The field starts false, so this call marks the service busy. A first IsOpen = true
            // therefore does not change IsBusy, and Completed cannot fire before any work.
            IsBusy = true;
        }

        /// <summary>
        /// The sender is the property name rather than this service, so listeners can tell which
        /// value changed.
        /// </summary>
        internal void OnPropertySetChanged(object sender)
        {
            var handler = PropertySetChanged;
            if (handler != null) handler(sender, new EventArgs());
        }

        private void OnIsOpenChanged()
        {
            if (_isOpen)
            {
                // Setting the result message to the operation Complete
                _completeMessage = "OperationCompletedMessagePrefix";

                // The factory receives this service so the window can read and update its
                // properties.
                _partialWindow = _vTissueWindowFactory(this);
                if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
                {
                    _partialWindow.Cursor = Cursors.No;
                }

                IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
                // The owner is whatever the UI service holds at open time and may be null.
                _partialWindow.Owner = uiService.OwnerWindow;
                if (_progressValue.HasValue)
                {
                    _progressValue = 0; 
                }
                // Blocks inside the IsOpen setter. A later IsOpen = false (for example from the
                // timer tick) runs in this dialog's message loop and closes the window.
                _partialWindow.ShowDialog();
            }
            else
            {
                // Closes the window created by the last open.
                _partialWindow.Close();
                _progressValue = 0;//#AW31676 AW31568
            }
        }

        public void CancelCompleted()
        {
            // Chooses the cancelled or completed message from IsCancelRequest, clears the flag,
            // then clears IsBusy. If the service was busy, that fires Completed and starts the
            // auto-close countdown.
            CompleteMessage = IsCancelRequest ? "OperationCancelledMessagePrefix" : "OperationCompletedMessagePrefix";
            IsCancelRequest = false;
            IsBusy = false;
        }

        public void InvokeOnCancel(EventArgs e)
        {
            var handler = OnCancel;
            if (handler != null) handler(this, e);
        }

        public void InvokeOnWindowLoad()
        {
            var handle = OnWindowLoaded;
            if (handle != null)
            {
                handle(this, new EventArgs());
            }
        }
    }
}
