/*
 * Event arguments that carry a single WizardButtonEnum result, exposed read-only through Resut and
 * set only by the constructor.
 */
using System;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Infrastructure.CustomEventArgs
{
    public class WizardMessageResultEventArgs : EventArgs
    {
        public WizardButtonEnum Resut { get; private set; }

        public WizardMessageResultEventArgs(WizardButtonEnum result)
        {
            Resut = result;
        }
    }
}
