/*
 * A key action that does nothing except show the translated "KeyNotConfiged" text in the status
 * display. It has no settings and always writes the same fixed string, and every instance equals
 * every other. DoNothingActionBuilder registers it under the key "DoNothingAction". The status
 * display service is looked up through ServiceManager the first time Action runs and is kept for
 * later calls.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    public class DoNothingAction : PressKeyAction
    {
        private IStatusInfoDisplay _statusInfoDisplay;

        /// <summary>
        /// Lazy lookup, so building the action does not need the service to exist yet.
        /// </summary>
        protected IStatusInfoDisplay StatusInfoDisplay
        {
            get
            {
                return _statusInfoDisplay ??
                       (_statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>());
            }
        }

        public DoNothingAction()
        {
            Type = KeyFuntionType.DoNothing;
        }

        public override void Action(object obj)
        {
            StatusInfoDisplay.StatusText = TranslateHelper.Translate(@"KeyNotConfiged");
        }

        /// <summary>
        /// The payload is ignored because this action has no settings.
        /// </summary>
        public override void FromString(string value)
        {
        }

        public override string ToString()
        {
            // Written after the "DoNothingAction|" prefix, giving
            // "DoNothingAction|DoNothingAction". On reading back, the payload is non-empty, so the
            // registered builder is used.
            return "DoNothingAction";
        }

        public override PressKeyAction Clone()
        {
            return new DoNothingAction();
        }

        /// <summary>
        /// Every DoNothingAction equals every other one, which matches GetHashCode hashing only the
        /// Type set in the constructor.
        /// </summary>
        public bool Equals(DoNothingAction other)
        {
            return true;
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((DoNothingAction)obj);
        }
    }

    internal class DoNothingActionBuilder : PressedKeyActionBuilder
    {
        public DoNothingActionBuilder()
        {
            Key = "DoNothingAction";
        }

        public override PressKeyAction Create(string value)
        {
            var ka = new DoNothingAction();
            ka.FromString(value);
            return ka;
        }
    }
}
