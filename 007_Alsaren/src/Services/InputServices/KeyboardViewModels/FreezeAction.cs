/*
 * Defines a press-key action with no settings that switches the live image between frozen and
 * live, and a builder that recreates it from its stored key. The hard keyboard service registers
 * the builder when it is constructed, and the Freeze key runs the action directly.
 */
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.PrintModule.KeyAction;

namespace Alsaren.Services.InputServices.KeyboardViewModels
{
    /// <summary>
    /// Written from its callers: a configurable key set to "SwitchFreeze" freezes the live image,
    /// or unfreezes a frozen one. Stored as "FreezeAction|FreezeAction".
    /// </summary>
    public class FreezeAction : PressKeyAction
    {
        public FreezeAction()
        {
            Type = KeyFuntionType.Freeze;
        }

        public override void Action(object obj)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // If any link in the chain is missing, the press does nothing instead of throwing.
            if (probeManager != null && probeManager.ScanImage != null && probeManager.ScanImage.LiveVisual != null)
            {
                var liveVisual = probeManager.ScanImage.LiveVisual;
                liveVisual.Freezed = !liveVisual.Freezed;
            }
        }

        /// <summary>
        /// The action has no settings, so any stored value gives the same action.
        /// </summary>
        public override void FromString(string value)
        {
        }

        public override string ToString()
        {
            return "FreezeAction";
        }

        public override PressKeyAction Clone()
        {
            return new FreezeAction();
        }

        public override bool Equals(object obj)
        {
            // Equality is by runtime type alone, so any two FreezeAction instances compare equal.
            return obj != null && obj.GetType() == GetType();
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }
    }

    internal class FreezeActionBuilder : PressedKeyActionBuilder
    {
        public FreezeActionBuilder()
        {
            Key = "FreezeAction";
        }

        /// <summary>
        /// The value is ignored, so each call returns a new, identical action.
        /// </summary>
        public override PressKeyAction Create(string value)
        {
            return new FreezeAction();
        }
    }
}
