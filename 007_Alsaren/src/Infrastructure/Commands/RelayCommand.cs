/*
 * Wraps a typed execute delegate and an optional predicate as a WPF ICommand, casting the command
 * parameter to T on each call.
 */
using System;
using System.Windows.Input;

namespace Alsaren.Infrastructure.Commands
{
    public class RelayCommand<T> : ICommand
        where T : EventArgs
    {
        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested only when a predicate
            // exists; without one, CanExecute is always true and nothing needs requerying.
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {

        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T throws InvalidCastException; null passes through as
            // null.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // This makes WPF requery every command, not only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
