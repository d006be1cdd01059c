/*
 * Defines keys that act through a virtual code rather than by producing text. FunctionKey sends a
 * press and release of its virtual code, while TictacKey and ToggleKey only flip their pressed
 * state and then ask the soft keyboard to re-read shift states. Each key is named by its virtual
 * code. Its Description starts as its id and raises DescriptionChanged whenever it is replaced.
 */
using System;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public class FunctionKey : KeyBase
    {
        private readonly Action _executedCallBack;

        public event EventHandler DescriptionChanged;
        public KeyboardStates KeyboardStates { get; private set; }

        public override byte Name
        {
            get { return VirtualCode; }
        }

        private string _description;        

        public string Description
        {
            get { return _description; }
            internal set
            {
                // Assigning the same text again raises no event. The constructor's assignment of
                // the id does raise one, but no handler can be attached that early.
                if (_description != value)
                {
                    _description = value;
                    OnDescriptionChanged();
                }
            }
        }

        public string Id { get; private set; }

        public bool IsEnabled { get; internal set; }

        internal FunctionKey(byte scanCode, byte virtualCode, string id, 
            SoftKeyboard softKeyboard, KeyboardStates keyboardStates = KeyboardStates.Normal, Action executedCallBack = null)            
            : base(scanCode, softKeyboard, executedCallBack)
        {
            KeyboardStates = keyboardStates;
            VirtualCode = virtualCode;
            Id = id;
            Description = id;
            IsEnabled = true;
        }
        protected virtual void OnDescriptionChanged()
        {            
            var descriptionChanged = DescriptionChanged;
            if (descriptionChanged != null)
                descriptionChanged(this, EventArgs.Empty);            
        }


        protected override void OnExecute()
        {
            Win32Apis.keybd_event(VirtualCode, 0, 0, IntPtr.Zero);

            Win32Apis.keybd_event(VirtualCode, 0,
                Win32Apis.KEYEVENTF_KEYUP, IntPtr.Zero);
        }
    }

    internal class TictacKey : FunctionKey
    {
        internal TictacKey(byte scanCode, byte virtualCode, string id, SoftKeyboard softKeyboard, KeyboardStates keyboardStates)
            : base(scanCode, virtualCode, id, softKeyboard, keyboardStates)
        {
        }

        protected override void OnExecute()
        {     
            // No keystroke is sent here; the pressed state is kept on this object, and
            // SoftKeyboard.RetrieveShiftStates runs after it flips.
            IsPressed = !IsPressed;

            SoftKeyboard.RetrieveShiftStates();      
        }
    }

    internal class ToggleKey : FunctionKey
    {
        private const byte toggleFlag = 0x1;

        internal ToggleKey(byte scanCode, byte virtualCode, string id, SoftKeyboard softKeyboard, KeyboardStates keyboardStates)
            : base(scanCode, virtualCode, id, softKeyboard, keyboardStates)
        {
        }

        /// <summary>
        /// Unlike the base check of the 0x80 bit, this reads the low bit, so a state byte of 0x01
        /// shows the key pressed and 0x80 alone does not.
        /// </summary>
        internal override void SynchKeyState(byte keyState)
        {
            IsPressed = (keyState & toggleFlag) != 0;
        }

        protected override void OnExecute()
        {
            IsPressed = !IsPressed;

            SoftKeyboard.RetrieveShiftStates();          
        }
    }
}
