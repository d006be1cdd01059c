/*
 * Enum parameter adapter whose displayed values follow the STIC 4D state. The render state shows
 * all enum values, and the MPR state shows at most three. Its constructor subscribes to
 * FourDStateChanged on the TissueSTICMode that is active at that moment, so later modes do not
 * drive it.
 */
namespace Alsaren.Modules.FourD.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.DataManager.Infrastructure;
    using Alsaren.Infrastructure;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.ParamMetas;
    using Alsaren.Models.FourDMode;
    using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

    public class SticImageRefAdapter : StringParameterAdapter
    {
        /// <summary>
        /// If no visual is active, or the active mode is not a TissueSTICMode, nothing is
        /// subscribed, and UpdateUIDisplay must be called directly.
        /// </summary>
        public SticImageRefAdapter(RecordParams parameterId)
            : base(parameterId)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager.ScanImage.ActiveVisual != null)
            {
                TissueSTICMode sticMode = probeManager.ScanImage.ActiveVisual.ActiveMode as TissueSTICMode;
                if (sticMode != null)
                {
                    sticMode.FourDStateChanged += sticMode_FourDStateChanged;
                }
            }
        }

        public void UpdateUIDisplay(BaseState state)
        {
            var enumMeta = this.Meta as EnumMeta;
            if (enumMeta != null)
            {
                bool deleteItem = false;
                List<string> displayValues = new List<string>();
                // In MprStic, four values become three. An index of 3 is then reset to 0 because
                // it would point past the list.
                if (state == SticModeStates.MprStic)
                {
                    displayValues = enumMeta.Values.ToList();
                    if (displayValues.Count == 4)
                    {
                        displayValues.RemoveAt(3);
                    }
                    deleteItem = true;
                }
                else if (state == SticModeStates.RenderStic)
                {
                    displayValues = enumMeta.Values.ToList();
                }

                // Any state other than the two STIC states pushes an empty list.
                TargetViewModel.UpdateValues(displayValues.ToArray());
                if (deleteItem)
                {
                    if (TargetViewModel.Index == 3)
                    {
                        TargetViewModel.Index = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Senders that are not Tissue4DModeBase are ignored; otherwise the display is refreshed
        /// from the sender's current FourDState.
        /// </summary>
        void sticMode_FourDStateChanged(object sender, EventArgs e)
        {
            var tmb = sender as Tissue4DModeBase;
            if (tmb != null)
            {
                UpdateUIDisplay(tmb.FourDState);
            }
        }
    }
}
