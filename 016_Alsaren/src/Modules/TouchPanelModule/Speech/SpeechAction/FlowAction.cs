/*
 * Builds the voice-command actions for the colour-flow view model's controls and passes each
 * spoken operation on to them. Each entry maps a spoken name to a lambda that wraps one
 * FlowViewModel control in a new Parameter. ExcuteAction picks that lambda's argument from the
 * Operation and ValueSet the container set on the instance.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    class FlowAction : SpeechAction
    {
        public FlowAction(string id, Action<string> func)
            : base(id, func)
        {
        }

        public static List<SpeechAction> CreateFlowActions(FlowViewModel flow)
        {
            // Both "Plus Per Frame" and "PRF" adjust flow.PRF, so either name reaches the same
            // control. Transparency reads Paras["Transparent"] when invoked. Invert flips the bool
            // whatever word was spoken.
            var list = new List<SpeechAction>
                           {
                               new FlowAction("Base Line",x=>new Parameter(flow.BaseLine).Adjusted(x)),
                               new FlowAction("Flash Reduction",x=>new Parameter(flow.FlashReduction).Adjusted(x)),
                               new FlowAction("Persistence",x=>new Parameter(flow.Persistence).Adjusted(x)),
                               new FlowAction("Frequency",x=>new Parameter(flow.Frequency).Adjusted(x)),
                               new FlowAction("Line Density",x=>new Parameter(flow.LineDensity).Adjusted(x)),
                               new FlowAction("Focus Position",x=>new Parameter(flow.FocusPosition).Adjusted(x)),
                               new FlowAction("Invert",x=>new Parameter(flow.Invert).ReverseBool()),
                               new FlowAction("Packet Size",x=>new Parameter(flow.PacketSize).Adjusted(x)),
                               new FlowAction("Acoustic Power",x=>new Parameter(flow.AcousticPower).Adjusted(x)),
                               new FlowAction("Plus Per Frame",x=>new Parameter(flow.PRF).Adjusted(x)),
                               new FlowAction("Sensitivity",x=>new Parameter(flow.Sensitivity).Adjusted(x)),
                               new FlowAction("Smooth",x=>new Parameter(flow.Smooth).Adjusted(x)),
                               new FlowAction("Color Level",x=>new Parameter(flow.ColorLevel).Adjusted(x)),
                               new FlowAction("Wall Filter",x=>new Parameter(flow.WallFilter).Adjusted(x)),
                               new FlowAction("PRF",x=>new Parameter(flow.PRF).Adjusted(x)),
                               new FlowAction("Transparency",x=>new Parameter(flow.Paras["Transparent"]).Adjusted(x))
                           };
            return list;
        }

        public override void ExcuteAction()
        {
            // This follows the same routing as the Doppler actions. Direction and boolean words
            // pass through as they are, 'value' passes the spoken number such as "12", and
            // anything else passes null.
            switch (Operation)
            {
                case "up":
                case "down":
                case "true":
                case "false":
                    Func.Invoke(Operation);
                    break;
                case "value":
                    Func.Invoke(ValueSet);
                    break;
                default:
                    Func(null);
                    break;
            }
        }
    }
}
