/*
 * Describes one wizard step for display: its title, message, buttons and progress value.
 */
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Infrastructure.DataTypes
{
    public interface IWizardState
    {
        string Title { get; }
        string Message { get; }
        WizardButton[] WizardButtons { get; }
        double ProgressValue { get; }
    }
}
