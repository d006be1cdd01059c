/*
 * Adapts delegates to ICommand: Execute runs the action only when CanExecute agrees, and a missing
 * predicate means the command can always run.
 */
using System;
using System.Windows.Input;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _executeAction;
        private readonly Func<object, bool> _canExecute;

        /// <summary>
        ///     返回值是否发生变化
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Wraps the parameterless delegates in parameter-taking ones so both constructors fill the
        /// same fields; the command parameter is ignored here.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute = null) : this(
            p =>
            {
                execute();
            }, canExecute == null
                ? null
                : new Func<object, bool>(p => { return canExecute(); })
            )
        {
        }

        public RelayCommand(Action<object> executeAction, Func<object, bool> canExecute = null)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            // Execute checks CanExecute itself, so calling it directly while disabled does
            // nothing.
            if (CanExecute(parameter))
            {
                _executeAction(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }
    }
}
