/*
 * A multi-cut variant of the 4D view model. It reuses D4ModeViewModel under the name "MCut" with
 * its own start and end texts and never shows BackTo4D. It lays out its own bottom key row, padded
 * with nulls to six slots.
 */
using Alsaren.Models.FourDMode;

namespace Alsaren.Modules.FourD.View.ModeViewModels {
    public class D4LiveMCutViewModels : D4ModeViewModel {
        public D4LiveMCutViewModels(FourDModesContainer rootViewModel)
            :base(rootViewModel, "MCut") {
            Start4DText = "StartMCut";
            End4DText = "EndMCut";
            BackTo4D.IsVisible = false;
        }


        /// <summary>
        /// In Pre4D and Live4D the row is SR, then a gap in Pre4D or slice stepping in Live4D, then
        /// interval, volume angle and quality, which is five keys plus one pad. Every other state
        /// gives VolByVol, slice stepping and interval, followed by three nulls.
        /// </summary>
        public override void UpdateBottomKeys() {
            BottomKeys.Clear();
            if (FourDState == FourDModeStates.Pre4D ||
                FourDState == FourDModeStates.Live4D) {
                BottomKeys.Add(SR);
                if (FourDState == FourDModeStates.Pre4D) {
                    BottomKeys.Add(null);
                } else {
                    BottomKeys.Add(PrevNextSlice);
                }
                BottomKeys.Add(Interval);

                BottomKeys.Add(VolumeAngle);
                BottomKeys.Add(Quality);
            } else {
                    BottomKeys.Add(VolumeByVolume);
                    BottomKeys.Add(PrevNextSlice);
                    BottomKeys.Add(Interval);
            }

            for (var i = BottomKeys.Count; i < 6; i++) {
                BottomKeys.Add(null);
            }
        }

        public override void UpdateControlState() {
            base.UpdateControlState();
            // BackTo4D is hidden again here because the base update may show it.
            BackTo4D.IsVisible = false;
            StartEnd.IsVisible = !IsReplay;
            DisplayFormat.IsVisible = false;
            ActiveImageReference.IsVisible = false; 
            // Slice stepping appears only after Pre4D by StateValue. Speed and volume-by-volume
            // appear only in the Multicut4D state.
            PrevNextSlice.IsVisible = FourDState.StateValue > FourDModeStates.Pre4D.StateValue;
            Speed.IsVisible = VolumeByVolume.IsVisible = FourDState.StateValue == FourDModeStates.Multicut4D.StateValue;
        }
    }
}
