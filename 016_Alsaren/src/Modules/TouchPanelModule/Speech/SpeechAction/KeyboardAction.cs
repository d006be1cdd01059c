/*
 * Maps spoken key names to presses on the hard keyboard service. The entries use the base
 * constructor that stores an Action, so the inherited ExcuteAction logs the command and invokes
 * it. Each press sends its ManagedParamIds with the arguments 0, false and false.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.InputServices;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class KeyboardAction : SpeechAction
    {
        public KeyboardAction(string id, Action action)
            : base(id, action)
        {
            // The field is static and shared by every instance, and each constructor reassigns it
            // from the service manager. The lambdas read it only when invoked, and by then
            // building the list has already set it.
            _hardkeyboard = ServiceManager.Instance.GetService<IHardkeyboardService>();
        }

        public static List<SpeechAction> CreateKeyboardActions()
        {
            var list = new List<SpeechAction>
                           {
                               new KeyboardAction("Auto",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.Auto,0,false,false)),
                               new KeyboardAction("Enter",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.Enter,0,false,false)),
                               new KeyboardAction("Measure",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.Measure,0,false,false)),
                               new KeyboardAction("Clear",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.Clear,0,false,false)),
                               new KeyboardAction("Zoom",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardZoom,0,false,false)),
                               new KeyboardAction("Rotation",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardRotation,0,false,false)),
                               new KeyboardAction("ROI",()=>_hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardROISize,0,false,false)),
                           };
            return list;
        }
        private static IHardkeyboardService _hardkeyboard;
    }
}
