using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Models.Zoom;

namespace Alsaren.Services.InputServices.KeyboardViewModels
{
    /// <summary>
    /// Written from its callers (the speech mode commands press these keys, the 4D page presses B
    /// to go back): the mode keys and knobs, on the live visual. A press (0) switches modes as the
    /// touch panel's buttons do, by showing or hiding one of the visual's modes (the visual puts a
    /// mode shown in the place of the working mode of its kind); a mode key toggles its mode. B goes
    /// back to the live image with its tissue mode alone and no 3D panel, HAR swaps B and harmonic
    /// tissue, M toggles the time-motion mode of the working flow (colour M for CF, TVM for TVI,
    /// else M), 4D opens the 3D panel, Zoom starts (read zoom on a frozen image) or ends the zoom.
    /// A turn (the value its steps) steps a parameter: the B, CF, PW and M knobs their mode's gain,
    /// Depth the tissue's depth, Zoom the zoom factor while zooming.
    /// </summary>
    internal static class ModeKeys
    {
        public static void Run(ManagedParamIds key, int value)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var live = scanImage.LiveVisual;
            var zoom = (ZoomFunction)live.SupportedFunctions[FunctionIds.ZoomFunction];
            if (value != 0)
            {
                switch (key)
                {
                    case ManagedParamIds.KeyboardB: Step(live.Tissue, RecordParams.Gain, value); break;
                    case ManagedParamIds.KeyboardCF: Step(live.Flow, RecordParams.Gain, value); break;
                    case ManagedParamIds.KeyboardPW: Step(live.Doppler, RecordParams.Gain, value); break;
                    case ManagedParamIds.KeyboardM: Step(live.TissueTimeMotion, RecordParams.Gain, value); break;
                    case ManagedParamIds.KeyboardDepth: Step(live.Tissue, RecordParams.Depth, value); break;
                    case ManagedParamIds.KeyboardZoom:
                        if (zoom.Running) zoom.ZoomStep.Index += value;
                        break;
                }
                return;
            }
            switch (key)
            {
                case ManagedParamIds.KeyboardB:
                    if (scanImage.ActiveVisual != live) scanImage.ResetToLive();
                    foreach (var mode in live.WorkingModes.Where(x => !(x is ITissue)).ToList())
                    {
                        mode.Visible = false;
                    }
                    Tissue4D(live).Show3DPanel = false;
                    break;
                case ManagedParamIds.KeyboardHarmonic:
                    var tissue = Find(live, live.Tissue is HarMode ? N.B : N.Har);
                    if (tissue != null) tissue.Visible = true;
                    break;
                case ManagedParamIds.KeyboardM:
                    var flowM = live.Flow is CFMode || live.Flow is FMMode ? N.FM : live.Flow is TVIMode || live.Flow is TVMMode ? N.TVM : null;
                    Toggle(Find(live, flowM) ?? Find(live, N.TM));
                    break;
                case ManagedParamIds.KeyboardCF: Toggle(Find(live, N.CFI)); break;
                case ManagedParamIds.KeyboardPDI: Toggle(Find(live, N.PDI)); break;
                case ManagedParamIds.KeyboardTVI: Toggle(Find(live, N.TVI)); break;
                case ManagedParamIds.KeyboardPW: Toggle(Find(live, N.PWD)); break;
                case ManagedParamIds.KeyboardCW: Toggle(Find(live, N.CWD)); break;
                case ManagedParamIds.KeyboardTDI: Toggle(Find(live, N.TVD)); break;
                case ManagedParamIds.KeyboardD4: Tissue4D(live).Show3DPanel = true; break;
                case ManagedParamIds.KeyboardZoom:
                    zoom.ZoomStatus = zoom.Running ? ZoomStatus.None : live.Freezed ? ZoomStatus.ReadZoom : ZoomStatus.PreWriteZoom;
                    break;
            }
        }

        private static IMode Find(IVisual visual, string name)
        {
            return visual.AvailableModes.FirstOrDefault(x => x.Name == name);
        }

        private static void Toggle(IMode mode)
        {
            if (mode != null) mode.Visible = !mode.Visible;
        }

        private static ITissue4DFunction Tissue4D(IVisual visual)
        {
            return (ITissue4DFunction)visual.SupportedFunctions[FunctionIds.Tissue4DFunction];
        }

        private static void Step(IMode mode, RecordParams id, int steps)
        {
            var parameter = mode != null ? mode.Parameters.TryGetItem(id) : null;
            if (parameter != null) parameter.Index += steps;
        }
    }
}
