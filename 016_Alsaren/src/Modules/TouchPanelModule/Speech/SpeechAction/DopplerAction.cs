/*
 * Builds the voice-command actions for the controls of one Doppler view model and passes each
 * spoken operation on to them. CreatedDopplerActions binds each spoken name to a lambda that wraps
 * one control in a new Parameter and adjusts it. ExcuteAction then chooses the argument for that
 * lambda from the Operation and ValueSet that the container wrote onto this shared instance just
 * before.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    class DopplerAction : SpeechAction
    {
        public DopplerAction(string id, Action<string> func)
            : base(id, func)
        {
        }

        /// <summary>
        /// Each lambda captures doppler and reads the control only when it runs, and it builds a
        /// fresh Parameter on every call, so no state is kept between commands. Invert ignores its
        /// argument and flips the bool. The last three controls are looked up in Paras by key on
        /// each call.
        /// </summary>
        public static List<SpeechAction> CreatedDopplerActions(DopplerViewModel doppler)
        {
            var list = new List<SpeechAction>
                           {
                               new DopplerAction("Angle Correct", x => new Parameter(doppler.AngleCorrect).Adjusted(x)),
                               new DopplerAction("Dynamic Range", x => new Parameter(doppler.DynamicRange).Adjusted(x)),
                               new DopplerAction("Frequency", x => new Parameter(doppler.Frequency).Adjusted(x)),
                               new DopplerAction("Acoustic Power", x => new Parameter(doppler.PowerOutput).Adjusted(x)),
                               new DopplerAction("PRF", x => new Parameter(doppler.PRF).Adjusted(x)),
                               new DopplerAction("Rejection", x => new Parameter(doppler.Rejection).Adjusted(x)),
                               new DopplerAction("Invert", x => new Parameter(doppler.Invert).ReverseBool()),
                               new DopplerAction("Sample Volume", x => new Parameter(doppler.SampleVolume).Adjusted(x)),
                               new DopplerAction("Spectrum Optimize", x => new Parameter(doppler.SLInterval).Adjusted(x)),
                               new DopplerAction("Sweep Speed", x => new Parameter(doppler.SweepSpeed).Adjusted(x)),
                               new DopplerAction("Wall Filter", x => new Parameter(doppler.WallFilter).Adjusted(x)),
                               new DopplerAction("Trace Sensitive", x => new Parameter(doppler.TraceSensitive).Adjusted(x)),
                               new DopplerAction("Gray Filter", x => new Parameter(doppler.Paras["GrayFilter"]).Adjusted(x)),
                               new DopplerAction("Audio Volume", x => new Parameter(doppler.Paras["AudioVolume"]).Adjusted(x)),
                               new DopplerAction("Base Line", x => new Parameter(doppler.Paras["BaseLine"]).Adjusted(x))
                           };
            return list;
        }

        public override void ExcuteAction()
        {
            // The words up, down, true and false reach Parameter.Adjusted unchanged. For value the
            // spoken number is passed instead, so Operation 'value' with ValueSet '8' calls
            // Adjusted("8"). Any other Operation, including one left unset, hands null to the
            // lambda.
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
