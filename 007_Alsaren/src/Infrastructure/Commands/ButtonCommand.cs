using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.Commands
{
    /// <summary>
    /// Implement command of <see cref="ICommandService"/>.
    /// </summary>
    public class ButtonCommand : CommandBase, IIconHost
    {
        IconEnum _icon;

        /// <summary>
        /// Gets or sets the value is used by command status.
        /// </summary>
        public IconEnum Icon
        {
            get { return _icon; }
            // Equal values return early, so bindings get no notification when the icon does not
            // change.
            set
            {
                if (_icon == value)
                {
                    return;
                }
                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonCommand"/> class.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="executeMethod">Delegate of execute.</param>
        /// <param name="canExecuteMethod">Delegate of can execute.</param>
        /// <param name="description">Command descirption.</param>
        public ButtonCommand(string id, Action<object> executeMethod, Func<object, bool> canExecuteMethod = null, string description = null)
            : base(id, executeMethod, canExecuteMethod, description)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonCommand"/> class with no command body.
        /// </summary>
        /// <param name="id">Unique id of command.</param>
        /// <param name="description">Command descirption.</param>
        public ButtonCommand(string id, string description = null)
            : base(id, description)
        {
        }
    }
}
