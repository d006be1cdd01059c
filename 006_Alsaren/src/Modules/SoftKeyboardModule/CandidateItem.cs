/*
 * Holds one numbered text candidate. It raises Updated when its text changes, and when executed it
 * simulates a press and release of a key code derived from its index. Its Name in named
 * collections is the index.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public class CandidateItem : INamedObject<int>
    {
        private readonly byte _virtualCode;
        private string _candidate = string.Empty;

        public event EventHandler Updated;

        public string Candidate
        {
            get { return _candidate; }
            internal set
            {
                if (!string.Equals(_candidate, value))
                {
                    _candidate = value;
                    OnUpdated();
                }
            }
        }

        public int Index { get; private set; }

        int INamedObject<int>.Name
        {
            get { return Index; }
        }

        internal CandidateItem(int index)
        {
            Index = index;
            // Index 0 maps to 0x31, index 1 to 0x32, and so on; the byte cast keeps only the low
            // eight bits of the sum.
            _virtualCode = (byte)(0x31 + index);
        }

        private void OnUpdated()
        {
            var updated = Updated;
            if (updated != null)
                updated(this, EventArgs.Empty);
        }

        public void Execute()
        {
            // A null or empty candidate sends no key events.
            if (!string.IsNullOrEmpty(Candidate))
            {
                Win32Apis.keybd_event(_virtualCode, 0, 0, IntPtr.Zero);
                Win32Apis.keybd_event(_virtualCode, 0,
                    Win32Apis.KEYEVENTF_KEYUP, IntPtr.Zero);
            }
        }
    }
}
