using Alsaren.Infrastructure.Collections;
using System;
using System.Windows.Input;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.SoftKeyboardModule.View
{
    using System.ComponentModel;
    using Alsaren.Infrastructure.ViewModels;

    /// <summary>
    /// Encapsulates a <see cref="KeyAssignment"/> object for applications primarily used in the Metro user interface (UI) 
    /// when requiring System.Windows.Input.ICommand implementations, because the UI framework library does not contain a built-in System.Windows.Input.ICommand class.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="Key"/> property.</typeparam>
    public abstract class KeyCommandBase<T> :ActivableViewModel, ICommand where T : KeyBase
    {
        /// <summary>
        /// Base for keyboard key commands; mirrors the wrapped key's pressed state while active and
        /// logs instead of throwing when a key fails.
        /// </summary>
        protected T Key { get; private set; }

        bool ICommand.CanExecute(object parameter)
        {
            return OnCanExecute(parameter);
        }

        /// <summary>
        /// Always true; enabling is expressed through IsEnabled instead.
        /// </summary>
        protected bool OnCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCommand"/> class.
        /// </summary>
        /// <param name="key">An instance of <typeparamref name="T"/> the new instance is to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
        protected KeyCommandBase(T key)
        {
            if (key == null) { throw new ArgumentNullException("key"); }
            Key = key;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Gets a value indicating whether is pressed.
        /// </summary>
        public bool IsPressed {
            get { return _isPressed; }
            private set {
                if(_isPressed != value)
                {
                    _isPressed = value;
                    this.RaisePropertyChanged(() => this.IsPressed);
                }
            }
        }

        internal virtual void OnKeyboardLayoutChanged()
        {
            return;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            try
            {
                // Any failure of the key is logged with its Description and swallowed so a key
                // press never raises into the UI.
                OnExecute();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed execute SoftKeyBoard.Key:{0},ex:{1}", Description, ex);
            }
        }

        protected virtual void OnExecute()
        {
            Key.Execute();
        }

        /// <summary>
        /// Occurred when <see cref="INamedObject.IsActive"/> changed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Key.IsPressedChanged += OnIsPressedChanged;
                // Reads the current pressed state at once so the view is right before the first
                // change event.
                OnIsPressedChanged(Key, EventArgs.Empty);
            }
            else
            {
                // Unsubscribes when inactive so the key does not keep this command alive through
                // its event.
                Key.IsPressedChanged -= OnIsPressedChanged;
            }
        }

        private void OnIsPressedChanged(object sender, EventArgs e)
        {
            OnIsPressedChanged();
        }

        protected virtual void OnIsPressedChanged()
        {
            IsPressed = Key.IsPressed;
        } 

        /// <summary>
        /// Indicates whether the key is pressed.
        /// </summary>
        private bool _isPressed;
    }

    /// <summary>
    /// Encapsulates a <see cref="KeyAssignment"/> object for applications primarily used in the Metro user interface (UI)
    /// when requiring System.Windows.Input.ICommand implementations, because the UI framework library does not contain a built-in System.Windows.Input.ICommand class.
    /// </summary>
    public class KeyCommand : KeyCommandBase<KeyAssignment>, INamedObject<byte>
    {
        byte INamedObject<byte>.Name
        {
            get { return Key.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="KeyCommand"/> is a dead key.
        /// </summary>
        public bool IsDeadKey
        {
            get { return _isDeadKey; }
            private set
            {
                if (value != _isDeadKey)
                {
                    _isDeadKey = value;
                    RaisePropertyChanged(() => IsDeadKey);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyCommand"/> class.
        /// </summary>
        /// <param name="key">An instance of <see cref="KeyAssignment"/> the new instance is to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
        public KeyCommand(KeyAssignment key)
            : base(key)
        {
        }

        /// <summary>
        /// Looks up the character for the current modifier state; a key with no character for that
        /// state is shown blank, not a dead key, and disabled.
        /// </summary>
        internal void OnKeyboardStatesChanged(KeyboardStates keyboardState)
        {
            var character = Key.Characters.TryGetItem(keyboardState);
            if (character != null) {
                Description = character.Description;
                IsDeadKey = character.IsDeadKey;
                IsEnabled = character.IsEnabled;
            }
            else {
                Description = string.Empty;
                IsDeadKey = false;
                IsEnabled = false;
            }
        }

        /// <summary>
        /// Indicates whether this <see cref="KeyCommand"/> is a dead key.
        /// </summary>
        private bool _isDeadKey;
    }

    /// <summary>
    /// Encapsulates a <see cref="FunctionKey"/> object for applications primarily used in the Metro user interface (UI)
    /// when requiring System.Windows.Input.ICommand implementations, because the UI framework library does not contain a built-in System.Windows.Input.ICommand class.
    /// </summary>
    public class FunctionKeyCommand : KeyCommandBase<FunctionKey>, IIsCheckedAware, INamedObject<string>
    {
        string INamedObject<string>.Name
        {
            get { return Key.Id; }
        }

        public event EventHandler IsCheckedChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the toggle button is checked.
        /// </summary>
        public bool IsChecked
        {
            // Checked state follows the pressed state of the key; the setter ignores values, so a
            // toggle binding cannot change it.
            get { return IsPressed; }
            set
            {
            }
        }

        /// <summary>
        /// Initializes an instance of the <see cref="FunctionKeyCommand"/> class.
        /// </summary>
        /// <param name="functionKey">An instance of <see cref="FunctionKey"/> the new instance is to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="functionKey"/> is null.</exception>
        public FunctionKeyCommand(FunctionKey functionKey)
            : base(functionKey)
        {
            base.Description = functionKey.Description;
        }

        internal override void OnKeyboardLayoutChanged()
        {
            base.OnKeyboardLayoutChanged();
            // A function key the layout does not enable is also hidden.
            IsEnabled = Key.IsEnabled;
            IsVisible = this.IsEnabled;
        }

        protected override void OnIsPressedChanged()
        {
            base.OnIsPressedChanged();
            // IsChecked is derived from IsPressed, so its change is raised alongside.
            this.RaisePropertyChanged(() => this.IsChecked);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                Key.DescriptionChanged += OnKeyDescriptionChanged;
                // Copies the current description right away, since it may have changed while
                // inactive.
                OnKeyDescriptionChanged(Key, EventArgs.Empty);
            }
            else
            {
                Key.DescriptionChanged -= OnKeyDescriptionChanged;
            }
        }

        private void OnKeyDescriptionChanged(object sender, EventArgs e)
        {
            Description = Key.Description;
        }
    }
}
