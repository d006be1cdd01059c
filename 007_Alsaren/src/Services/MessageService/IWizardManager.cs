/*
 * A wizard contract built from a title, a message, an Action task and a progress value: Startup
 * sets these first, the UpdateProgress and UpdateOperations overloads change them later, and
 * ShowMessage returns the chosen WizardButtonEnum. Buttons come either as WizardButtonEnum flags
 * or as WizardButton objects. ButtonClicked and StateChanged are the events for listeners.
 */
using System;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Services.MessageService
{
    public interface IWizardManager
    {
        bool IsOpen { get; }

        IWizardState State { get; }

        /// <summary>
        /// progressValue defaults to double.NaN and the buttons to WizardButtonEnum.None, so a call
        /// with only a title, a message and a task is valid.
        /// </summary>
        void Startup(string title, string message, Action task, double progressValue = double.NaN, WizardButtonEnum wizardButtons = WizardButtonEnum.None);

        void Startup(string title, string message, Action task, double progressValue, WizardButton[] wizardButtons);

        void Startup(string title, string message, Action task, double progressValue, WizardButton wizardButton);

        void UpdateProgress(double progressValue);

        void UpdateProgress(string message, double progressValue);

        void UpdateProgress(string title, string message, double progressValue);

        void UpdateOperations(WizardButtonEnum wizardButtons);

        void UpdateOperations(WizardButton wizardButton);

        void UpdateOperations(WizardButton[] wizardButtons);

        /// <summary>
        /// The default buttons are Ok | Cancel, the flags 0x01 | 0x02 = 0x03, and the result is
        /// also a WizardButtonEnum.
        /// </summary>
        WizardButtonEnum ShowMessage(string title, string message, WizardButtonEnum wizardButtons = WizardButtonEnum.Ok | WizardButtonEnum.Cancel);

        WizardButtonEnum ShowMessage(string title, string message, WizardButton[] wizardButtons);

        void Close(string message, bool autoClose);

        void Close();

        /// <summary>
        /// The result is an IDisposable, so a caller can scope it with a using block.
        /// </summary>
        IDisposable ClosingWizard();

        event EventHandler<WizardMessageResultEventArgs> ButtonClicked;

        event EventHandler StateChanged;
    }
}
