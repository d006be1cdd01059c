using System;
using System.Windows.Input;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.Commands
{
    /// <summary>
    /// Represent an action when run. All inherit of this class implement <see cref="Execute"/> method.
    /// Implement <see cref="CanExecute"/> method to controll the available status.
    /// </summary>
    public abstract class CommandBase : ViewModel, ICommand, INamedObject<string>
    {
        readonly Func<object, bool> _canExecuteMethod;
        readonly Action<object> _executeMethod;

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Occurs when after the command is executed.
        /// </summary>
        public event EventHandler Executed;

        /// <summary>
        /// Gets the unique id of command.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase"/> class.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="executeMethod">Delegate of execute.</param>
        /// <param name="canExecuteMethod">Delegate of can execute.</param>
        /// <param name="description">Command descirption.</param>
        protected CommandBase(string id, Action<object> executeMethod, Func<object, bool> canExecuteMethod = null, string description = null)
            : this(id, description)
        {
            // The check runs after the id constructor, so an empty id is reported before a missing
            // delegate.
            if (executeMethod == null)
            {
                Logger.WriteLineError("The executeMethod delegates can't be null.");
                throw new ArgumentNullException("executeMethod",
                    string.Format("The executeMethod delegates can't be null."));
            }

            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBase"/> class with no command body.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="description">Command descirption.</param>
        protected CommandBase(string id, string description = null)
        {
            // The id becomes Name, and it is also the fallback Description when none is given,
            // e.g. id "Zoom" with no description gives "Zoom".
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id", string.Format("Id if CommandBase must not null or empty."));
            }
            Name = id;
            Description = string.IsNullOrEmpty(description) ? id : description;
        }

        /// <summary>
        /// Notify the commands are needed re-execution.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot cause a null call.
            var changed = CanExecuteChanged;
            if (changed != null) changed(this, System.EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                // Move commands fire very often, so they are never audited; other names containing
                // "Mouse" are audited only when _debugMouseCommand is set.
                bool mouseMoveCommand = Name == "MouseMove" || (Name != null && Name.Contains("TouchMove"));
                AuditTrial audit = null;
                if (!mouseMoveCommand)
                {
                    if (_debugMouseCommand || !Name.Contains("Mouse"))
                    {
                        audit = new AuditTrial("Execute command {0}", Name);
                    }
                }
                // Order is fixed: OnExecuting, then the delegate, then OnExecuted, which raises
                // Executed; the audit is disposed last so it spans all three.
                OnExecuting(parameter);
                var executeMethod = _executeMethod;
                // The delegate is null for commands built with the id-only constructor; the hooks
                // still run.
                if (executeMethod != null) executeMethod(parameter);
                OnExecuted(parameter);
                if (!mouseMoveCommand)
                {
                    if (_debugMouseCommand || !Name.Contains("Mouse"))
                    {
                        if (audit != null) audit.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Called before the command is executed.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected virtual void OnExecuting(object parameter)
        {

        }

        /// <summary>
        /// Called after the command is executed.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected virtual void OnExecuted(object parameter)
        {
            var handler = Executed;
            if (handler != null) handler(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Query whether or not the current command is execute.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>true if current command can excute.</returns>
        protected virtual bool CanExecute(object parameter)
        {
            // A disabled command never runs, whatever the delegate would return.
            if (!IsEnabled) return false;
            if (_canExecuteMethod != null)
            {
            return _canExecuteMethod(parameter);
            }
            return true;
        }

        /// <summary>
        /// Bound controls re-query CanExecute when IsEnabled changes, since CanExecute depends on
        /// it.
        /// </summary>
        protected override void OnIsEnabledChanged()
        {
            RaiseCanExecuteChanged();
            base.OnIsEnabledChanged();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        private static bool _debugMouseCommand = false;
    }
}
