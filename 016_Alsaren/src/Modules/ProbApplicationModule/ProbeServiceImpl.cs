using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;

namespace Alsaren.Modules.ProbApplicationModule
{
    /// <summary>
    /// Written from its callers: the probe and application choice of the standard user interface
    /// (SimpleUIProbeServiceImpl is the simple one's). The choice is the window "ProbAppForm"
    /// over the probe manager's slots.
    /// </summary>
    public class ProbeServiceImpl : IProbeService
    {
        private readonly IProbeManager _probeManager;

        public ProbeServiceImpl(IProbeManager probeManager)
        {
            _probeManager = probeManager;
        }

        public bool ShowProbeApplication
        {
            get { return true; }
        }

        public bool ShowSaveButton
        {
            get { return true; }
        }

        /// <summary>
        /// True between the two toggles that bracket an activation the user asked for.
        /// </summary>
        public bool IsUserOperated { get; private set; }

        public void ChooseProbeAndApp()
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var window = uiService.CreateWindow(WindowKey);
            if (window != null)
            {
                uiService.ShowUi(window);
            }
        }

        /// <summary>
        /// The key of the probe and application window.
        /// </summary>
        protected virtual string WindowKey
        {
            get { return "ProbAppForm"; }
        }

        public void ToggleUserOperated()
        {
            IsUserOperated = !IsUserOperated;
        }

        /// <summary>
        /// The live visual takes the active probe again, so its modes start from the stored preset
        /// of the probe's application.
        /// </summary>
        public void ResetApplicationPreset()
        {
            if (_probeManager.ActiveVisualProbe != null)
            {
                _probeManager.ScanImage.LiveVisual.SetLiveProbe();
            }
        }
    }
}
