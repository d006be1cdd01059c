using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.InputServices.CustomEventArgs;
using Alsaren.Services.InputServices.KeyboardViewModels;

namespace Alsaren.Services.InputServices
{
    /// <summary>
    /// Written from its callers: the hard keyboard of the workstation, its keys and their commands.
    /// </summary>
    public interface IHardkeyboardService
    {
        /// <summary>
        /// The keys of the connected keyboard and their commands.
        /// </summary>
        KeyboardViewModel Keys { get; }

        /// <summary>
        /// Raised before a key's command runs; a handler that sets Handled keeps the command from running.
        /// </summary>
        event EventHandler<KeyCommandEventArgs> PreKeyCommandExecuted;

        /// <summary>
        /// Raised when a spin button (the up/down keys under the touch panel) is pressed or released.
        /// </summary>
        event EventHandler<HardkeyboardEventArgs> SpinButtonPressed;

        /// <summary>
        /// Raised when the run-time choice of a cursor on the touch screen (runtime resource OpenCursorOnTouch) changes.
        /// </summary>
        event EventHandler RunTimeOpenCursorOnTouchScreen;

        /// <summary>
        /// The keys the keyboard reports as held, each with its last delta (rotaries: the turn).
        /// </summary>
        IList<Tuple<ManagedParamIds, int>> GetKeyStates();

        /// <summary>
        /// Runs the command of a key as if the key was pressed (or turned by value).
        /// </summary>
        void ExecuteAction(ManagedParamIds id, int value = 0);

        /// <summary>
        /// The form the speech commands and the CBI pages call (both flags false there): runs the key's
        /// command as ExecuteAction(id, value) does.
        /// </summary>
        void ExecuteAction(ManagedParamIds id, int value, bool longPress, bool repeated);

        /// <summary>
        /// A window shown over the main window that never activates (the report preview) takes
        /// the keyboard's input too; it is dropped when it closes. (A Window, typed by its base so that
        /// the service loads where WPF's framework does not, as under Mono.)
        /// </summary>
        void AddKeyboardHandleWindow(System.Windows.DependencyObject window);
    }

    /// <summary>
    /// A key about to run its command.
    /// </summary>
    public class KeyCommandEventArgs : EventArgs
    {
        public KeyCommandEventArgs(ManagedParamIds managedParamIds, int value)
        {
            ManagedParamIds = managedParamIds;
            Value = value;
        }

        public ManagedParamIds ManagedParamIds { get; private set; }

        public int Value { get; private set; }

        public bool Handled { get; set; }
    }
}
