/*
 * Runs one wizard window at a time and lets background work report into it. Startup resets the
 * shared WizardState, raises StateChanged and hands the window to the message box service. Update
 * and Close calls then rewrite that state and raise StateChanged again, so listeners re-read
 * State. ShowMessage swaps in a temporary message state and pauses its caller in a nested
 * dispatcher frame on the main dispatcher until HandleButtonClick records the answer. After the
 * answer the saved state is put back. The window factory receives this service.
 */
namespace Alsaren.Services.UIService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.CustomEventArgs;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Services.MessageService;

    public class WizardServiceImpl : IWizardManager
    {
        public event EventHandler<WizardMessageResultEventArgs> ButtonClicked;

        public event EventHandler StateChanged;

        private readonly Func<WizardServiceImpl, Window> _windowFactory;

        private readonly int _defaultCountdown;

        /// <summary>
        /// One instance serves every ShowMessage call, so its frame, backup slot and Result are
        /// shared across calls.
        /// </summary>
        private readonly ModelDialogTransaction _transaction;

        private Window _wizardWindow;

        /// <summary>
        /// WizardState is a struct, so State returns a boxed copy that later updates do not change,
        /// and assigning the field to another variable takes a snapshot.
        /// </summary>
        private WizardState _state;

        private int _counter = 0;

        public Action Task { get; private set; }

        public bool IsOpen { get; private set; }

        public IWizardState State { get { return _state; } }

        public WizardServiceImpl(Func<WizardServiceImpl, Window> windowFactory)
        {
            if (windowFactory == null)
                throw new ArgumentNullException("windowFactory");

            _windowFactory = windowFactory;
            _defaultCountdown = ResourceManager.GetValue<int>("Wizard", "AutoCloseTimeout",1);
            _transaction = new ModelDialogTransaction(this);

            _state = new WizardState();
            _state.Reset();
        }

        private bool CheckWizardButton(WizardButtonEnum button)
        {
            // ForceClose is a flag bit, so any combination containing it is refused; only Close
            // and ClosingWizard add that button internally.
            if ((button & WizardButtonEnum.ForceClose) != 0)
            {
                Logger.WriteLineError("WizardServiceImpl.Startup, can't startup a new wizard because of button '{0}' is invalid", button);
                return false;
            }
            return true;
        }

        public void Startup(string title, string message, Action task, double progressValue, WizardButtonEnum wizardButtons)
        {
            if (CheckWizardButton(wizardButtons))
            {
                Startup(title, message, task, progressValue, GetWizardButtonFromEnum(wizardButtons));
            }
        }

        public void Startup(string title, string message, Action task, double progressValue, WizardButton wizardButton)
        {
            if (CheckWizardButton(wizardButton.ButtonType))
            {
                Startup(title, message, task, progressValue, new[] { wizardButton });
            }
        }

        public void Startup(string title, string message, Action task, double progressValue, WizardButton[] wizardButtons)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            if (IsOpen)
            {
                throw new InvalidOperationException("WizardServiceImpl.Startup, can't startup a new wizard before the previous is closed.");
            }

            // The id only pairs the start and done log lines of one session.
            int id = _counter++;
            Logger.ForceWriteLine("Wizard.Startup[{0}]({1},{2})", id, title, message);
            Task = task;
            IsOpen = true;
            // Reset comes first so buttons, title and progress from an earlier session never carry
            // over.
            _state.Reset();
            _state.Title = title;
            _state.Message = message;
            _state.ProgressValue = progressValue;
            _state.WizardButtons = wizardButtons;

            OnStateChanged();
            ShowWizardWindow();
            Logger.ForceWriteLine("Wizard.Startup[{0}] done", id);
        }

        public void UpdateOperations(WizardButtonEnum wizardButtons)
        {
            var wizardButtonList = GetWizardButtonFromEnum(wizardButtons);
            UpdateOperations(wizardButtonList);
        }

        public void UpdateOperations(WizardButton wizardButton)
        {
            UpdateOperations(new[] { wizardButton });
        }

        public void UpdateOperations(WizardButton[] wizardButtons)
        {
            _state.WizardButtons = wizardButtons;
            OnStateChanged();
        }

        public void UpdateProgress(double progressValue)
        {
            _state.ProgressValue = progressValue;

            OnStateChanged();
        }

        public void UpdateProgress(string message, double progressValue)
        {
            _state.Message = message;
            _state.ProgressValue = progressValue;

            OnStateChanged();
        }

        public void UpdateProgress(string title, string message, double progressValue)
        {
            _state.Title = title;
            _state.Message = message;
            _state.ProgressValue = progressValue;

            OnStateChanged();
        }

        public WizardButtonEnum ShowMessage(string title, string message, WizardButtonEnum wizardButtons = WizardButtonEnum.Ok | WizardButtonEnum.Cancel)
        {
            return ShowMessage(title, message, GetWizardButtonFromEnum(wizardButtons));
        }

        public WizardButtonEnum ShowMessage(string title, string message, WizardButton[] wizardButtons)
        {
            // The dispatcher frame and the window belong to the main dispatcher, so calls from
            // other threads are re-run there through Invoke, which blocks until that run returns
            // its answer.
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                if (IsOpen)
                {
                    // BackupState copies the whole struct before the fields below overwrite it;
                    // RestoreState puts that copy back and raises StateChanged once more.
                    _transaction.BackupState();
                    // Uses -1, the same progress value Reset sets.
                    _state.ProgressValue = -1;
                    _state.Title = title;
                    _state.Message = message;
                    _state.WizardButtons = wizardButtons;

                    OnStateChanged();
                    // Blocks here while still pumping messages, so the window can deliver the
                    // click that ends the wait.
                    _transaction.Wait();
                    _transaction.RestoreState();

                    return _transaction.Result;
                }
                else
                {
                    throw new InvalidOperationException("WizardServiceImpl.ShowMessage, can't show a message while no wizard is open.");
                }
            }
            else
            {
                return (WizardButtonEnum)ServiceManager.MainDispatcher.Invoke(new Func<string, string, WizardButton[], WizardButtonEnum>(ShowMessage), title, message, wizardButtons);
            }
        }

        /// <summary>
        /// Works in two modes. While ShowMessage is waiting, the click is its answer. Otherwise it
        /// acts on the running wizard and raises ButtonClicked.
        /// </summary>
        internal void HandleButtonClick(WizardButton button)
        {
            if (_transaction.Waiting)
            {
                if (button.Command != null)
                {
                    button.Command();
                }

                // The result is stored before Continue, so Wait returns with it already set.
                _transaction.Result = button.ButtonType;
                _transaction.Continue();
            }
            else
            {

                // A clicked Cancel is swapped for a None button labelled Cancelling, giving
                // feedback that cancellation is under way.
                if (button.ButtonType == WizardButtonEnum.Cancel)
                {
                    bool changed = false;
                    // The change goes into a copy that is then assigned, never into the current
                    // array in place.
                    var buttons = new List<WizardButton>(_state.WizardButtons);
                    for (var i = 0; i < buttons.Count; i++)
                    {
                        // Matching is by reference, so only the exact button instance that was
                        // clicked is replaced. A button missing from the current state, for
                        // example one from older state, changes nothing.
                        if (ReferenceEquals(buttons[i], button))
                        {
                            buttons[i] = new WizardButton(WizardButtonEnum.None, null, "Cancelling");
                            changed = true;
                            break;
                        }
                    }

                    if (changed)
                    {
                        _state.WizardButtons = buttons.ToArray();
                        OnStateChanged();
                    }
                }

                if (button.Command != null)
                {
                    button.Command();
                }

                OnButtonClicked(button.ButtonType);

                // ForceClose closes the window only after its command and the ButtonClicked
                // listeners have run.
                if (button.ButtonType == WizardButtonEnum.ForceClose)
                {
                    CloseWindow();
                }
            }
        }

        public void Close(string message, bool autoClose)
        {
            if (IsOpen)
            {
                _state.Message = message;
                _state.ProgressValue = -1;
                // Replaces every button with a single ForceClose so the user can only dismiss the
                // window.
                _state.WizardButtons = new[] { new WizardButton(WizardButtonEnum.ForceClose, null, null) };

                OnStateChanged();

                if (autoClose)
                {
                    // The timer closes the window that is current when the close is requested.
                    Window window = _wizardWindow;
                    // _defaultCountdown is read once in the constructor from the
                    // Wizard/AutoCloseTimeout resource and used as seconds. A value of 1 gives a
                    // one-second delay.
                    DispatcherTimerHelper.StartNew(() => CloseWindow(window), TimeSpan.FromSeconds(_defaultCountdown), DispatcherPriority.Normal);
                }
            }
        }

        public void Close()
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                CloseWindow();
            }
            else
            {
                // Invoke is synchronous, so the window is closed before this call returns to a
                // background caller.
                ServiceManager.MainDispatcher.Invoke(new Action(CloseWindow));
            }
        }

        private void ShowWizardWindow()
        {
            // The factory gets this service. A null result stops the startup with an exception.
            _wizardWindow = _windowFactory(this);

            if (_wizardWindow == null)
            {
                throw new InvalidOperationException("WizardServiceImpl.ShowWizardWindow, create new window failed!");
            }
            else
            {
                IMessageBoxService msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                // The window is shown as a dialog through the message box service's modal action
                // wrapper.
                msgBoxService.DoModalAction(_wizardWindow.ShowDialogExtension);
            }
        }

        private void CloseWindow()
        {
            CloseWindow(_wizardWindow);
        }

        private void CloseWindow(Window window)
        {
            // A window that is no longer visible is ignored, and IsOpen is only cleared when a
            // visible window is actually closed.
            if (window.IsVisible)
            {
                window.Close();

                // Closing the dialog can leave nothing focused. In that case focus moves to the UI
                // service's default touch element, if there is one.
                if (Keyboard.FocusedElement == null)
                {
                    IUiService uiService = ServiceManager.Instance.GetService<IUiService>();

                    if (uiService.DefaultFocusElementOnTouch != null)
                    {
                        uiService.DefaultFocusElementOnTouch.Focus();
                    }
                }

                IsOpen = false;
                Logger.WriteLineInfo("Wizard window closed.");
            }
        }

        /// <summary>
        /// Meant for a using block. When the block is disposed, a still-open wizard is sure to
        /// offer a ForceClose button.
        /// </summary>
        public IDisposable ClosingWizard()
        {
            return new ClosingWizardTransaction(this);
        }

        private static WizardButton[] GetWizardButtonFromEnum(WizardButtonEnum wizardButtons)
        {
            // Enum.GetValues returns values sorted by unsigned magnitude, so the buttons come out
            // in that order.
            Array wizardButtonEnums = Enum.GetValues(typeof(WizardButtonEnum));
            var wizardButtonList = new List<WizardButton>();

            foreach (object buttonEnum in wizardButtonEnums)
            {
                // Any declared value that shares a bit with the mask is added. For Ok|Cancel this
                // gives an Ok button and a Cancel button. None never passes, because masking with
                // it yields None.
                if ((wizardButtons & (WizardButtonEnum)buttonEnum) != WizardButtonEnum.None)
                {
                    wizardButtonList.Add(new WizardButton((WizardButtonEnum)buttonEnum));
                }
            }

            return wizardButtonList.ToArray();
        }

        protected virtual void OnButtonClicked(WizardButtonEnum button)
        {
            if (ButtonClicked != null)
                ButtonClicked(this, new WizardMessageResultEventArgs(button));
        }

        protected virtual void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Holds the nested-frame wait used by ShowMessage, together with a one-slot backup of the
        /// wizard state.
        /// </summary>
        private class ModelDialogTransaction
        {
            private readonly WizardServiceImpl _wizardService;

            /// <summary>
            /// One frame is reused for every wait. Continue is set true before each push, because
            /// ending the previous wait left it false.
            /// </summary>
            private readonly DispatcherFrame _frame;

            private WizardState _originalState;

            private bool _backuped;

            public bool Waiting { get; private set; }

            public WizardButtonEnum Result { get; set; }

            public ModelDialogTransaction(WizardServiceImpl wizardService)
            {
                _wizardService = wizardService;
                _frame = new DispatcherFrame();
                Result = WizardButtonEnum.None;
            }

            public void Wait()
            {
                Waiting = true;
                _frame.Continue = true;
                // Runs a nested message loop on the current thread until Continue sets the frame's
                // Continue to false.
                Dispatcher.PushFrame(_frame);
            }

            public void Continue()
            {
                Waiting = false;
                _frame.Continue = false;
            }

            public void BackupState()
            {
                // The _backuped flag keeps a second backup from overwriting the first one before
                // it is restored.
                if (!_backuped)
                {
                    _backuped = true;
                    _originalState = _wizardService._state;
                }
            }

            public void RestoreState()
            {
                if (_backuped)
                {
                    _backuped = false;
                    // Assigning the struct back undoes every field that ShowMessage changed in one
                    // step.
                    _wizardService._state = _originalState;
                    _wizardService.OnStateChanged();
                }
            }
        }

        private class CloseWindowHandler
        {
            private readonly WizardServiceImpl _wizardService;

            public CloseWindowHandler(WizardServiceImpl wizardService)
            {
                _wizardService = wizardService;
            }

            public void Close()
            {
                _wizardService.CloseWindow();
            }
        }

        private class ClosingWizardTransaction : IDisposable
        {
            private readonly WizardServiceImpl _wizardService;

            public ClosingWizardTransaction(WizardServiceImpl wizardService)
            {
                _wizardService = wizardService;
            }

            public void Dispose()
            {
                if (_wizardService.IsOpen)
                {
                    // Called on the field itself, so the struct is changed in place. Calling it
                    // through State would only change a boxed copy.
                    _wizardService._state.EnsureCloseAvaiable();
                    _wizardService.OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Value type, so copies are independent. Button arrays are shared between copies, but the
        /// shown code always replaces those arrays rather than editing them.
        /// </summary>
        private struct WizardState : IWizardState
        {
            public string Title { get; set; }

            public string Message { get; set; }

            public WizardButton[] WizardButtons { get; set; }

            public double ProgressValue { get; set; }

            public void Reset()
            {
                Title = Message = null;
                // An empty array rather than null, so EnsureCloseAvaiable and the list copy in
                // HandleButtonClick can enumerate it.
                WizardButtons = new WizardButton[] { };
                ProgressValue = -1;
            }

            public void EnsureCloseAvaiable()
            {
                // Appends a ForceClose button only when none is present. For example, [Ok] becomes
                // [Ok, ForceClose], and [ForceClose] stays as it is.
                if (WizardButtons.Length == 0 || WizardButtons.All(x => x.ButtonType != WizardButtonEnum.ForceClose))
                {
                    WizardButtons = (new List<WizardButton>(WizardButtons) { new WizardButton(WizardButtonEnum.ForceClose) }).ToArray();
                }
            }
        }
    }
}
