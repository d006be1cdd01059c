/*
 * Offers a list of diagnostic buttons for hardware parts. Keyboard opens a keyboard diagnostic
 * window, and Transport runs a PCIe status dump before continuing. Every other entry runs a
 * simulated diagnostic: a wizard starts, its progress goes up by one every 50 ms until it reaches
 * 100, and then the wizard closes as completed.
 */
using System;
using System.Windows.Threading;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// A GroupViewModel for service tool hardware diagnostics
    /// </summary>
    public class ServiceToolDiagnosticGroupViewModel : GroupViewModel
    {
        /// <summary>
        /// Mock electrical tool events.
        /// </summary>
        public ButtonCommand ElectricalToolMockCommand
        {
            get; private set;
        }

        public System.Collections.Generic.IList<ButtonCommand> Services
        {
            get; private set;
        }

        public ServiceToolDiagnosticGroupViewModel(string name) : base(name)
        {
            // The first argument of each ButtonCommand is its name and the handler decides the
            // behaviour, so six of the eight entries share the simulated run.
            Services = new System.Collections.Generic.List<ButtonCommand>();
            Services.Add(new ButtonCommand("Keyboard", this.OnKeyBoardDiagnosticCommadnExecuted));
            Services.Add(new ButtonCommand("TouchPanel", this.OnElectricalToolMockCommandExecuted));
            Services.Add(new ButtonCommand("LCDMonitor", this.OnElectricalToolMockCommandExecuted));
            Services.Add(new ButtonCommand("ProbBoard", this.OnElectricalToolMockCommandExecuted));
            Services.Add(new ButtonCommand("Transport", this.OnElectricalToolPciCheckCommandExecuted));
            Services.Add(new ButtonCommand("Acceptor", this.OnElectricalToolMockCommandExecuted));
            Services.Add(new ButtonCommand("Mainboard", this.OnElectricalToolMockCommandExecuted));
            Services.Add(new ButtonCommand("DCDCBoard", this.OnElectricalToolMockCommandExecuted));
        }

        private void OnElectricalToolMockCommandExecuted(object state)
        {
            IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            string header = string.Empty;
            // With a state, the header joins the translated state text and the translated
            // AutomaticDiagnostic text; the Transport path passes null and gets an empty header.
            if (state != null)
            {
                header = string.Format("{0}{1}", TranslateHelper.Translate(state.ToString()), TranslateHelper.Translate("AutomaticDiagnostic"));
            }
            // The action handed to Startup only sets up and starts a DispatcherTimer, and the
            // counting happens in its ticks. Starting from 0, 100 ticks of 50 ms take about five
            // seconds.
            Action backgroundActions = () =>
            {
                DispatcherTimer mockTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(0.05) };
                mockTimer.Tick += (sender, e) =>
                {
                    if (wizardManager.State.ProgressValue < 100)
                    {
                        wizardManager.UpdateProgress(wizardManager.State.ProgressValue + 1);
                    }
                    else
                    {
                        // The timer is stopped before closing so no later tick updates the closed
                        // wizard; the ClosingWizard scope is disposed after Close returns.
                        mockTimer.Stop();
                        using (wizardManager.ClosingWizard())
                        {
                            wizardManager.Close("OperationCompletedMessagePrefix", true);
                        }
                    }
                };
                mockTimer.Start();
            };
            wizardManager.Startup(header, "AutomaticDiagnosticInProgress", backgroundActions, 0, WizardButtonEnum.Cancel);
        }

        private void OnElectricalToolPciCheckCommandExecuted(object state)
        {
            IHostManager hostManager = ServiceManager.Instance.GetService<IHostManager>();
            if (hostManager != null)
            {
                // A false result ends the command without the simulated run; with no host manager,
                // the simulated run goes ahead anyway.
                if (!hostManager.DumpPCIEStatus(true))
                    return;
            }
            this.OnElectricalToolMockCommandExecuted(null);
        }

        private void OnKeyBoardDiagnosticCommadnExecuted(object state)
        {
            this.CreateWindow("KeyBoardDiagnosticWindow", new KeyBoardDiagnosticViewModel());
        }

        /// <summary>
        /// The window is shown only when the UI service actually created one.
        /// </summary>
        private void CreateWindow(string windowName, object dataContext)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow(windowName, dataContext);
            if (window != null)
            {
                uiService.ShowUi(window);
            }
        }
    }
}
