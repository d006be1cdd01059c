/*
 * A voice action that passes its Operation to the supplied callback for "up", "down", "true" and
 * "false", and passes ValueSet instead for "value". Any other operation does nothing.
 */
using System;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class CBIAction : SpeechAction
    {
        public CBIAction(string id, Action<string> func)
            : base(id, func)
        {
        }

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
            }
        }
    }
}
