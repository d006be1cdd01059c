/*
 * Switches the imaging mode by voice, turning a spoken mode name into the hard-keyboard presses
 * that lead from the active mode to the one asked for. Each ModeAction holds only its Id, and
 * ExcuteAction calls Loaded. Loaded reads the probe manager's active visual at that moment and
 * decides per Id whether a press is needed. After every press it waits through IdleHelper at
 * background dispatcher priority before the next check or press. GetManagedParamId supplies the
 * key for the flow and Doppler cases.
 */
using System.Collections.Generic;
using System.Windows.Threading;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Services.InputServices;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class ModeAction : SpeechAction
    {
        /// <summary>
        /// Uses the id-only base constructor, so Action and Func stay null and only the override
        /// below runs.
        /// </summary>
        public ModeAction(string id)
            : base(id)
        {
            _hardkeyboard = ServiceManager.Instance.GetService<IHardkeyboardService>();
            
        }

        /// <summary>
        /// Each Id must equal a case label in Loaded exactly; an Id with no matching case makes the
        /// action do nothing.
        /// </summary>
        public static List<SpeechAction> CreateModeActions()
        {
             var speechActionModeActions=new List<SpeechAction>();
            speechActionModeActions.Add(new ModeAction("B"));
            speechActionModeActions.Add(new ModeAction("HAR"));
            speechActionModeActions.Add(new ModeAction(N.CFI));
            speechActionModeActions.Add(new ModeAction("PDI"));
            speechActionModeActions.Add(new ModeAction(N.PWD)); 
            speechActionModeActions.Add(new ModeAction(N.CWD)); 
            speechActionModeActions.Add(new ModeAction(N.TVD)); 
            speechActionModeActions.Add(new ModeAction("M"));
            speechActionModeActions.Add(new ModeAction("TVI"));
            speechActionModeActions.Add(new ModeAction("TVM"));
            speechActionModeActions.Add(new ModeAction("CM"));
            return speechActionModeActions;
        }

        public override void ExcuteAction()
        {
            Loaded();
        }

        public void Loaded()
        {
            // Fetched on every call so the decision uses the mode active now rather than the one
            // active when the action was built.
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            switch (Id)
            {
                case "B":
                    // There are two independent checks. Any flow, Doppler or time-motion overlay
                    // causes one B press. Harmonic tissue then causes one harmonic press, and that
                    // second check reads the state after the first press has been waited on. With
                    // neither condition, nothing is sent.
                    if (probeManager.ScanImage.ActiveVisual.Flow != null || probeManager.ScanImage.ActiveVisual.Doppler != null || probeManager.ScanImage.ActiveVisual.TissueTimeMotion != null)
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardB,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    if (probeManager.ScanImage.ActiveVisual.Tissue is HarMode)
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardHarmonic,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "HAR":
                    // With no overlays, HAR is pressed only from plain 2D, so an active harmonic
                    // mode is not toggled off. With overlays present, the key is pressed unless
                    // harmonic tissue is already active.
                    if (probeManager.ScanImage.ActiveVisual.Flow == null&&probeManager.ScanImage.ActiveVisual.Doppler==null&&probeManager.ScanImage.ActiveVisual.TissueTimeMotion==null)
                    {
                        if (probeManager.ScanImage.ActiveVisual.Tissue is TwoDMode)
                        {
                            _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardHarmonic,0,false,false);
                            IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                        }
                    }
                    else if (!(probeManager.ScanImage.ActiveVisual.Tissue is HarMode))
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardHarmonic,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "M":
                    // Pressed only when no time-motion view is active, so saying 'M' again sends
                    // no further press.
                    if (probeManager.ScanImage.ActiveVisual.TissueTimeMotion==null)
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardM,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "CFI":
                case "PDI":
                case "TVI":
                    // The press is skipped when the active flow's Name already equals the Id.
                    // Otherwise the key from GetManagedParamId is pressed, so Id 'PDI' with a
                    // differently named flow active presses KeyboardPDI.
                    if (probeManager.ScanImage.ActiveVisual.Flow != null && probeManager.ScanImage.ActiveVisual.Flow.Name == Id)
                    { 
                    }
                    else
                    {
                        _hardkeyboard.ExecuteAction(GetManagedParamId(),0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "PWD":
                case "CWD":
                case "TVD":
                    // This works like the flow case above but compares against the active
                    // Doppler's Name. TVD maps to KeyboardTDI.
                    if (probeManager.ScanImage.ActiveVisual.Doppler != null && probeManager.ScanImage.ActiveVisual.Doppler.Name == Id)
                    {
                    }
                    else
                    {
                        _hardkeyboard.ExecuteAction(GetManagedParamId(),0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "CM":
                    // From an active CFMode a single M press is enough. From any flow other than
                    // FMMode, CF is pressed first and then M, with a wait after each. When FMMode
                    // is already active, nothing is sent.
                    if (probeManager.ScanImage.ActiveVisual.Flow is CFMode)
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardM,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    else if (!(probeManager.ScanImage.ActiveVisual.Flow is FMMode))
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardCF,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardM,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
                case "TVM":
                    // This mirrors the CM case: one M press from TVIMode, TVI then M from anything
                    // else, and nothing when TVMMode is already active.
                    if (probeManager.ScanImage.ActiveVisual.Flow is TVIMode)
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardM,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    else if (!(probeManager.ScanImage.ActiveVisual.Flow is TVMMode))
                    {
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardTVI,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                        _hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardM,0,false,false);
                        IdleHelper.UnsafeWait(1, DispatcherPriority.Background);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the flow and Doppler cases call this. Ids without a mapping here, such as CM and
        /// TVM, fall back to KeyboardB.
        /// </summary>
        private ManagedParamIds GetManagedParamId()
        {
            switch (Id)
            {
                case "B":return ManagedParamIds.KeyboardB;
                case "HAR":return ManagedParamIds.KeyboardHarmonic;
                case "M":return ManagedParamIds.KeyboardM;
                case "PWD":return ManagedParamIds.KeyboardPW;
                case "CWD":return ManagedParamIds.KeyboardCW;
                case "TVD":return ManagedParamIds.KeyboardTDI;
                case "CFI":return ManagedParamIds.KeyboardCF;
                case "PDI":return ManagedParamIds.KeyboardPDI;
                case "TVI":return ManagedParamIds.KeyboardTVI;
                default:return ManagedParamIds.KeyboardB;
            }
        }

        public static string CurrentMode;
        private IHardkeyboardService _hardkeyboard;
        public static bool IsThreeMode=false;
        public static bool IsLoaded=false;
    }
}
