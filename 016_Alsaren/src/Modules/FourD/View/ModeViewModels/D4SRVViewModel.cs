/*
 * Sets up the SRV 4D mode view model. It adds a slice-thickness control to the inherited parameter
 * list and drops the HQSurface choice from the surface render options after initialization. It
 * also swaps the bottom key set depending on whether the mode is in Pre4D or Live4D, or in any
 * other state, which gets volume-range and playback keys.
 */
using System.Collections.Generic;
using Alsaren.Models.FourDMode;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using System.Linq;

namespace Alsaren.Modules.FourD.View.ModeViewModels
{
    public class D4SRVViewModel : D4ModeViewModel
    {
        public D4SRVViewModel(FourDModesContainer rootViewModel)
            : base(rootViewModel, "SRV")
        {
            Start4DText = "StartSRV";
            End4DText = "EndSRV";
        }

        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            // VolumeThickness is created before the base list is built and is appended last;
            // UpdateBottomKeys relies on it being non-null.
            VolumeThickness = new UpDownViewModel("SliceThickness")
            {
                Description = "SliceThickness",
            };
            var vmList = base.PreLoadParameters();
            vmList.Add(VolumeThickness);
            return vmList;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // The cast requires a RenderGrayMaps_Surface entry in Paras that is a
            // ChoicesViewModel, otherwise this throws. The filter keeps every other value in its
            // original order.
            var renderViewModel = (ChoicesViewModel)Paras["RenderGrayMaps_Surface"];
            renderViewModel.UpdateValues(renderViewModel.Values.Where(value => value != "HQSurface").ToArray());
        }

        public override void UpdateBottomKeys()
        {
            // Clearing first makes each call rebuild the list from scratch, so repeated calls
            // after state changes never duplicate keys.
            BottomKeys.Clear();


            if (FourDState == FourDModeStates.Pre4D || FourDState == FourDModeStates.Live4D)
            {
                BottomKeys.Add(SR);
                BottomKeys.Add(Quality);
                BottomKeys.Add(Threshold);
                BottomKeys.Add(Transparency);
                BottomKeys.Add(VolumeThickness);
            }
            else
            {
                // Every state other than Pre4D and Live4D lands here; Transparency is the only key
                // shared by both sets.
                BottomKeys.Add(StartVolume);
                BottomKeys.Add(EndVolume);
                BottomKeys.Add(VolumeByVolume);
                BottomKeys.Add(Speed);
                BottomKeys.Add(Transparency);
            }
        }
        public UpDownViewModel VolumeThickness { get; private set; }
    }
}
