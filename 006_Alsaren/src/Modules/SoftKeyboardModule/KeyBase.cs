/*
 * Supplies the shared behaviour of soft keyboard keys: a scan code, a virtual code set by
 * subclasses, and a pressed state that raises IsPressedChanged only on real changes. Execute runs
 * the subclass's OnExecute and then the optional callback given at construction.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public abstract class KeyBase : INamedObject<byte>
    {
        private readonly SoftKeyboard _softKeyboard;
        private readonly Action _executedCallBack;

        public abstract byte Name { get; }
        protected abstract void OnExecute();
        public event EventHandler IsPressedChanged;

        internal byte ScanCode { get; private set; }
        protected internal byte VirtualCode { get; protected set; }

        private bool _isPressed;        

        public bool IsPressed
        {
            get { return _isPressed; }
            protected set
            {
                if (_isPressed!=value)
                {
                    _isPressed = value;
                    OnIsCheckedChanged();
                }
            }
        }

        protected SoftKeyboard SoftKeyboard
        {
            get { return _softKeyboard; }
        }

        protected KeyBase(byte scanCode, SoftKeyboard softKeyboard, Action executedCallBack = null)
        {
            _softKeyboard = softKeyboard;
            _executedCallBack = executedCallBack;
            ScanCode = scanCode;
        }

        public void Execute()
        {
            OnExecute();

            // The callback runs only after OnExecute returns normally; if OnExecute throws, the
            // callback is skipped.
            if (_executedCallBack != null) {
             _executedCallBack();   
            }
        }

        const byte pressedFlag = 0x80;

        /// <summary>
        /// Subclasses may override this to read a different bit, as ToggleKey does.
        /// </summary>
        internal virtual void SynchKeyState(byte keyState)
        {
            IsPressed =  OnSynchKeyState(keyState);
        }

        protected bool OnSynchKeyState(byte keyState)
        {
            // Only the high bit counts: 0x81 and 0x80 read as pressed, while 0x01 reads as not
            // pressed.
            return (keyState & pressedFlag) != 0;
        }

        protected virtual void OnIsCheckedChanged()
        {
            var handler = IsPressedChanged;
            if (handler != null)
            {
                handler(this,EventArgs.Empty);
            }
        }
    }
}
