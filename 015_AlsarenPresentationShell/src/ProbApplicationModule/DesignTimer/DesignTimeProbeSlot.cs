using System;
using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ProbApplicationModule.View;

namespace Alsaren.Presentation.Shell.ProbApplicationModule.DesignTimer
{
    public class DesignTimeProbeSlotViewModel : ProbeSlotViewModel
    {
        /// <summary>
        /// The optional callback defaults to null and is passed straight to the base constructor.
        /// </summary>
        public DesignTimeProbeSlotViewModel(IProbeSlot probeSlot, Action<ProbeSlotViewModel> probeStateChangedCallback = null) : base(probeSlot, probeStateChangedCallback) { }
    }
    public class DesignTimeProbeSlot : IProbeSlot
    {
        #region Public

        public ApplicationInfo Application { get; set; }

        public List<ApplicationCategoryInfo> CategoryInfos
        {
            // Returns the same list every time, so callers add categories to it directly; the
            // field initialiser keeps it non-null.
            get { return _categoryInfos; }
        }

        public IProbe ConnectedProbe { get; set; }

        public int ConnectionId { get; set; }

        public string Icon
        {
            // A fixed string; ProbeName and PhysicalDisplayName both chain back to this value.
            get { return "G2-5C"; }
        }

        public ProbeStates States
        {
            get { throw new NotImplementedException(); }
        }

        public event EventHandler ProbeStateChanged;
        public event EventHandler<ProbeStatesEventArgs> ProbeStateChanging;

        public bool IsActive { get; set; }

        public bool IsEmpty { get; set; }

        public bool IsCurrent { get; set; }

        /// <summary>
        /// These methods are empty, so calling them changes no state.
        /// </summary>
        public void ForceActive() { }

        public void SynchToHardWare() { }

        public void HormUpdateProbeSlot() { }

        #endregion

        private List<ApplicationCategoryInfo> _categoryInfos = new List<ApplicationCategoryInfo>();

        public string ProbeName
        {
            get { return this.Icon; }
        }

        public string ProbeIpn
        {
            // A fixed identifier string, returned on every call.
            get { return "1000039"; }
        }

        /// <summary>
        /// Has no public setter and nothing here assigns it, so it keeps its default value.
        /// </summary>
        public ProbeStates ProbeState { get; private set; }

        // The members of this version's IProbeSlot, fixed for the designer like the rest.
        public string PhysicalDisplayName
        {
            get { return this.ProbeName; }
        }

        public Alsaren.Acq.PhysicalProbeId ProbeTTCode { get; set; }

        public bool IsUnknown { get; set; }

        public void PreSetNextProbeVoltage() { }

    }
}
