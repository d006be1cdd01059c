/*
 * Turns spoken tissue-imaging commands into changes on the tissue view model. Each action pairs a
 * spoken name with a delegate that takes one string argument. When the action runs, its operation
 * picks which string the delegate receives.
 */
using System;
using System.Collections.Generic;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class TissueAction:SpeechAction
    {
        public TissueAction(string id, Action<string> func) : base(id, func)
        {
        }
        /// <summary>
        /// Each delegate wraps the named tissue property in a Parameter and applies the argument
        /// through Adjusted. "T View" ignores the argument and flips a boolean, and "CBI" runs its
        /// command with a null argument.
        /// </summary>
        public static List<SpeechAction> CreateTissueActions(TissueViewModel tissue)
        {
            List<SpeechAction> tissueActions = new List<SpeechAction>
		    {
			    new TissueAction("Biopsy",  x => new Parameter(tissue.Biospy).Adjusted(x)),
                new TissueAction("Center Line", x => new Parameter(tissue.CenterLine).Adjusted(x)),
                new TissueAction("V Fusion", x => new Parameter(tissue.VFusion).Adjusted(x)),
                new TissueAction("Gray Filter", x => new Parameter(tissue.GrayFilter).Adjusted(x)),
                new TissueAction("Focus Number", x => new Parameter(tissue.FocusNumber).Adjusted(x)),
                new TissueAction("Image Angle", x => new Parameter(tissue.ImageAngle).Adjusted(x)),
                new TissueAction("Dynamic Range", x => new Parameter(tissue.DynamicRange).Adjusted(x)),
                new TissueAction("V Sharpen", x => new Parameter(tissue.VSharpen).Adjusted(x)),
                new TissueAction("Focus Position", x => new Parameter(tissue.FocusPosition).Adjusted(x)),
                new TissueAction("Focus Width", x => new Parameter(tissue.FocusWidth).Adjusted(x)),
                new TissueAction("Persistence", x => new Parameter(tissue.Persistence).Adjusted(x)),
                new TissueAction("Frequency", x => new Parameter(tissue.Frequency).Adjusted(x)),
                new TissueAction("Line Density", x => new Parameter(tissue.LineDensity).Adjusted(x)),
                new TissueAction("Acoustic Power", x => new Parameter(tissue.PowerOutput).Adjusted(x)),
                new TissueAction("Smooth", x => new Parameter(tissue.Smooth).Adjusted(x)),
                new TissueAction("V Speckle", x => new Parameter(tissue.VSpeckle).Adjusted(x)),
                new TissueAction("Suppression", x => new Parameter(tissue.Suppression).Adjusted(x)),
                new TissueAction("T View", x => new Parameter(tissue.TissueTView).ReverseBool()),
                new TissueAction("Wide View", x => new Parameter(tissue.WideView).Adjusted(x)),
                new TissueAction("CBI", x => tissue.CBI.Execute(null)),
		    };
            return tissueActions;
        }
        /// <summary>
        /// "up", "down", "true" and "false" are passed through as the operation text, and "value"
        /// passes ValueSet instead. For example, an operation of "value" with ValueSet "5" calls
        /// Func("5"). Any other operation calls Func(null).
        /// </summary>
        public override void ExcuteAction()
        {
            switch (Operation)
            {
                case "up":
                case "down":
                case "true":
                case "false":
                    Func(Operation);
                    break;
                case "value":
                    Func(ValueSet);
                    break;
                default:
                    Func(null);
                    break;
            }
        }
    }
}
