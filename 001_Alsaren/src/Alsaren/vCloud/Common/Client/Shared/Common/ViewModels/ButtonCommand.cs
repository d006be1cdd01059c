using System;
using System.Windows.Input;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Command shown as a button: the view model's text, visibility and enabled state, and the
    /// action it runs while it can execute.
    /// </summary>
    public class ButtonCommand : ViewModel, ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public ButtonCommand(Action<object> execute, string description = "", Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
            Description = description;
        }

        public bool CanExecute(object parameter)
        {
            return IsEnabled && (_canExecute == null || _canExecute(parameter));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute?.Invoke(parameter);
            }
        }

        /// <summary>
        /// Runs the command with no parameter, as the views call it.
        /// </summary>
        public void Execute()
        {
            Execute(null);
        }

        public void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnIsEnabledChanged()
        {
            OnCanExecuteChanged();
        }
    }
}
