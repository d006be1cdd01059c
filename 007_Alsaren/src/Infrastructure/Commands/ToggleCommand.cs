using System;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.Commands
{
    /// <summary>
    /// Represent a toggled command.
    /// IsChecked property need to be toggled by execute method.
    /// </summary>
    public class ToggleCommand : ButtonCommand, IIsCheckedAware
    {
        bool _isChecked;
        /// <summary>
        /// IsChecked property value changed event.
        /// </summary>
        public event EventHandler IsCheckedChanged;

        /// <summary>
        /// Gets or sets the Checked status of current command.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Setting the same value returns early, so neither IsCheckedChanged nor
                // PropertyChanged fires.
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                // IsCheckedChanged is raised before PropertyChanged, so its handlers run before
                // bindings update.
                OnIsCheckedChanged();
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleCommand"/> class.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="executeMethod">Delegate of execute.</param>
        /// <param name="canExecuteMethod">Delegate of can execute.</param>
        /// <param name="description">Command descirption.</param>
        public ToggleCommand(string id, Action<object> executeMethod, Func<object, bool> canExecuteMethod = null, string description = null)
            : base(id, executeMethod, canExecuteMethod, description)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggleCommand"/> class with no command body.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="description">Command descirption.</param>
        public ToggleCommand(string id, string description = null)
            : base(id, description)
        {
        }

        private void OnIsCheckedChanged()
        {
            var handler = IsCheckedChanged;
            if (handler != null) handler(this, System.EventArgs.Empty);
        }
    }
}
