/*
 * Builds the touch panel's mode panels from a ModesContainer and exposes them through typed
 * accessors, several of which share one Flow or Doppler panel. The constructor gets the container
 * from the virtual CreateModesContainer and copies its items into Panels. Initialize must then be
 * given a probe manager; it initializes the modes and subscribes to the hardware keyboard's
 * spin-button events. Each spin event is checked for a stuck key, and it is forwarded to
 * PressUpdownKey only while the touch panel root is the top UI element. The active state is passed
 * on to Modes.
 */
namespace Alsaren.Modules.TouchPanelModule
{
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Modules.TouchPanelModule.EI;
    using Alsaren.Modules.TouchPanelModule.ModeViewModels;
    using Alsaren.Modules.TouchPanelModule.Speech;
    using Alsaren.Modules.TouchPanelModule.TraceMode;
    using Alsaren.Services.InputServices;
    using Alsaren.Services.InputServices.CustomEventArgs;
    using Alsaren.Models.Base;
    using Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.Infrastructure.Commands;

    public class TouchPanelViewModels : OperationPanelViewModel
    {
        /// <summary>
        /// First throws when no panel of the type exists, and a matched panel always casts, so
        /// these accessors never return null.
        /// </summary>
        public TissueViewModel B => Panels.First(x => x is TissueViewModel) as TissueViewModel;

        public FlowViewModel CF => this.Flow;

        public MModeViewModel M => Panels.First(x => x is MModeViewModel) as MModeViewModel;

        public PWVViewModel PWV => Panels.First(x => x is PWVViewModel) as PWVViewModel;

        public DopplerViewModel PW => this.Doppler;

        public TraceViewModel ECG => Panels.First(x => x is TraceViewModel) as TraceViewModel;

        public ModesContainer Modes { get; protected set; }

        public UniversalCommands UniversalCommands { get; private set; }

        public FlowViewModel PDI => this.Flow;

        public DopplerViewModel CW => this.Doppler;

        public DopplerViewModel TD => this.Doppler;

        public FlowViewModel TVI => this.Flow;

        public EIModeViewModel EI => Panels.First(x => x is EIModeViewModel) as EIModeViewModel;

        internal FlowViewModel Flow => Panels.First(x => x is FlowViewModel) as FlowViewModel;

        internal DopplerViewModel Doppler => Panels.First(x => x is DopplerViewModel) as DopplerViewModel;

        public TouchPanelViewModels()
        {
            // Modes must exist before UniversalCommands and Panels read from it.
            // CreateModesContainer is virtual, so an override runs before a derived class's
            // constructor body has run.
            this.CreateModesContainer();
            this.UniversalCommands = Modes.UniversalCommands;
            Panels.AddRange(this.Modes.Items);

        }

        protected virtual void CreateModesContainer()
        {
            this.Modes = new ModesContainer();
        }

        public virtual void Initialize(IProbeManager probeManager)
        {
            if (probeManager == null)
            {
                throw new ArgumentNullException("probeManager", string.Format("Can't initialize TouchPanelViewModel from null reference IProbeManager."));
            }
            this.Modes.Initialize(probeManager);
            // Without the keyboard service there is no subscription and no spin input, and each
            // call to Initialize adds one more subscription.
            IHardkeyboardService service = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (service != null)
            {
                service.SpinButtonPressed += new EventHandler<HardkeyboardEventArgs>(this.OnSpinButtonPressesed);
            }
        }

        private void OnSpinButtonPressesed(object sender, HardkeyboardEventArgs e)
        {
            // CheckStuck runs for every event, even while another UI element is on top.
            CheckStuck(e.Key, e.KeyDown);
            IUiService service = ServiceManager.Instance.GetService<IUiService>();
            if ((service != null) && (service.Top == service.TouchPanelRoot))
            {
                this.PressUpdownKey(e.Key, e.Value, e.KeyDown);
            }
        }
        protected override void OnIsActiveChanged()
        {
            using (new Performance("TouchPanel IsActive"))
            {
                base.OnIsActiveChanged();
                Modes.IsActive = IsActive;
            }
        }
        public void RegisterModeViewModelProvider(IModeViewModelProvider provider)
        {
            var vm = provider.GetModeViewModel(this.Modes);
            // The provider's view model joins Panels, so it can become ActivePanel and receive
            // spin input.
            Panels.Add(vm);
            this.Modes.RegisterModeViewModelProvider(provider);
        }

        /// <summary>
        /// The same SpeechCommand instance is added to both command lists; when both refer to
        /// one list, it is added only once.
        /// </summary>
        public void OnPostInitialized()
        {
            var speechCommand = new SpeechCommand(this);
            this.Modes.UniversalCommands.Items.Add(speechCommand);
            if (!ReferenceEquals(this.UniversalCommands.Items, this.Modes.UniversalCommands.Items))
            {
                this.UniversalCommands.Items.Add(speechCommand);
            }
        }
    }
}
