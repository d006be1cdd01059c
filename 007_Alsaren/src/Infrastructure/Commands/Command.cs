using System;

namespace Alsaren.Infrastructure.Commands
{
    /// <summary>
    /// Represent an action command.
    /// </summary>
    public class Command : CommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Command"/> class.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="executeMethod">Delegate of execute.</param>
        /// <param name="canExecuteMethod">Delegate of can execute.</param>
        public Command(string id, Action<object> executeMethod, Func<object, bool> canExecuteMethod = null)
            : base(id, executeMethod, canExecuteMethod)
        {
        }
    }
}
