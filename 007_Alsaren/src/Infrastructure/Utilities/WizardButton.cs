/*
 * Immutable description of a wizard button: its type, an optional label and an optional action,
 * with the label and action left null when omitted.
 */
using System;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Infrastructure.Utilities
{
    public class WizardButton
    {
        public WizardButtonEnum ButtonType { get; private set; }

        public string Description { get; private set; }

        public Action Command { get; private set; }

        public WizardButton(WizardButtonEnum buttonType, Action command=null,string description=null)
        {
            this.ButtonType = buttonType;
            this.Description = description;
            this.Command = command;
        }
    }
}
