/*
 * Mirrors a float touch-panel parameter onto the tissue of the CBI sync function, so edits reach
 * the synced tissue while that function runs. The base adapter handles the change first, and then
 * the same value is copied across by parameter name.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.SpecificImpl.Functions.CBISync;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class CBISyncParameterSyncWithCBIAdapter : FloatParameterAdapter
    {
        public CBISyncParameterSyncWithCBIAdapter(RecordParams parameterId)
            : base(parameterId)
        {

        }

        /// <summary>
        /// The base call runs first so the adapter's own Parameter already holds the new value when
        /// it is read below.
        /// </summary>
        protected override void OnParamterValueChanged(object sender, EventArgs e)
        {
            base.OnParamterValueChanged(sender, e);

            var serviceManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (serviceManager != null)
            {
                var visual = serviceManager.ScanImage.ActiveVisual;
                // Nothing is copied when the active visual has no function under this key, when
                // that function is not a CBISyncDisplayFunction, or when it is not running.
                var cbiSyncFunction = visual.SupportedFunctions.TryGetItem("CBISyncDisplayFunction") as CBISyncDisplayFunction;

                if (cbiSyncFunction != null && cbiSyncFunction.Running)
                {
                    var tissue = cbiSyncFunction.Tissue;
                    // The tissue parameter is found by this adapter's Name converted through
                    // VName.ToEnum, so both sides must share the same name.
                    var param = tissue.Parameters.GetItem(VName.ToEnum(this.Name));

                    if (param != null)
                    {
                        var _value = Parameter.GetAsObject();
                        param.SetFromObject(_value);
                    }
                }
            }
        }
    }
}
