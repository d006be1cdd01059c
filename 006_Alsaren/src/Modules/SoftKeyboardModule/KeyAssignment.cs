/*
 * Represents a character key identified by its scan code, holding one Character entry for each of
 * eight keyboard states. MapVirtualCode must run against a layout handle before the key is useful:
 * it looks up the virtual code for the scan code, then fills each entry with the text that layout
 * produces under the matching modifier set. Executing the key sends a press and release of that
 * virtual code inside a key-press transaction from the soft keyboard, which is disposed once both
 * events are sent.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public class KeyAssignment : KeyBase
    {
        protected NamedList<KeyboardStates, Character> _characters;
        public override byte Name
        {
            get { return ScanCode; }
        }

        public INamedList<KeyboardStates, Character> Characters
        {
            get { return _characters; }
        }

        internal KeyAssignment(byte scanCode, SoftKeyboard softKeyboard)
            : base(scanCode, softKeyboard)
        {
            // Eight entries are created, one for each state that UpdateCharacters fills.
            _characters = new NamedList<KeyboardStates, Character>(null, 4)
                {
                    new Character(KeyboardStates.Normal),
                    new Character(KeyboardStates.Shift),
                    new Character(KeyboardStates.Ctrl),
                    new Character(KeyboardStates.CtrlShift),
                    new Character(KeyboardStates.CtrlAlt),
                    new Character(KeyboardStates.CtrlAltShift),
                    new Character(KeyboardStates.SGCAP),
                    new Character(KeyboardStates.SGCAPShift),
                };
        }

        protected override void OnExecute()
        {
            // The transaction object is disposed after the key-up event, even if a call throws.
            using (SoftKeyboard.CreateKeyPressTransaction())
            {
                Win32Apis.keybd_event(VirtualCode, 0,
                  0, IntPtr.Zero);

                Win32Apis.keybd_event(VirtualCode, 0,
                    Win32Apis.KEYEVENTF_KEYUP, IntPtr.Zero);
            }
        }

        internal void MapVirtualCode(IntPtr hkl,ref bool altGr)
        {
            // The virtual code must be set first, because UpdateCharacters passes key.VirtualCode
            // to every translation.
            VirtualCode = Win32Apis.VKofSC(ScanCode, hkl);

            UpdateCharacters(this, hkl, ref altGr);
        }

        private static void UpdateCharacters(KeyAssignment key, IntPtr hkl, ref bool altGr)
        {
            // With no key or a zero layout handle, every entry keeps its previous value.
            if (key == null || hkl == IntPtr.Zero)
            {
                return;
            }  

            Character character;
            // isDeadKey is overwritten by each translation, so each Update receives the flag from
            // its own call.
            var isDeadKey = false;
            
            character = key.Characters.TryGetItem(KeyboardStates.Normal);
            if (character != null)
            {
                // Each state translates with its own prepared key-state array from Win32Apis.
                var keys = Win32Apis.NoramlKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
            }
            
            character = key.Characters.TryGetItem(KeyboardStates.Shift);
            if (character != null)
            {
                var keys = Win32Apis.ShiftKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
            }
            
            character = key.Characters.TryGetItem(KeyboardStates.SGCAP);
            if (character != null)
            {
                var keys = Win32Apis.SGCAPKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
            }

            character = key.Characters.TryGetItem(KeyboardStates.SGCAPShift);
            if (character != null)
            {
                var keys = Win32Apis.SGCAPShiftKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
            }

            character = key.Characters.TryGetItem(KeyboardStates.CtrlShift);
            if (character != null)
            {
                var keys = Win32Apis.CtrlShiftKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);

                // With Ctrl and Shift held, only a non-empty result whose first character is not a
                // control character is kept; anything else clears the entry instead of storing it.
                if (!String.IsNullOrEmpty(unicodeCharacter) && !Char.IsControl(unicodeCharacter[0]))
                {
                    character.Update(unicodeCharacter, isDeadKey);
                }
                else
                {
                    character.Clear();
                }
            }      

            character = key.Characters.TryGetItem(KeyboardStates.Ctrl);
            if (character != null)
            {
                var keys = Win32Apis.CtrlKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);

                // The Ctrl state is filtered the same way, except that results starting with 0x1B,
                // 0x1C or 0x1D are kept even though they are control characters.
                if (!String.IsNullOrEmpty(unicodeCharacter) && (!Char.IsControl(unicodeCharacter[0]) || unicodeCharacter[0] == (char)0x1B//ESC
                    || unicodeCharacter[0] == (char)0x1C || unicodeCharacter[0] == (char)0x1D))
                {
                    character.Update(unicodeCharacter, isDeadKey);
                }
                else
                {
                    character.Clear();
                }
            }

            character = key.Characters.TryGetItem(KeyboardStates.CtrlAlt);
            if (character != null)
            {
                var keys = Win32Apis.CtrlAltKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
                // altGr is only ever set to true here and never reset. A caller that passes the
                // same flag for several keys therefore sees true once any of them produced text
                // with Ctrl and Alt.
                if (character.IsEnabled)
                {
                    altGr = true;
                }     
            }
            
            character = key.Characters.TryGetItem(KeyboardStates.CtrlAltShift);
            if (character != null)
            {
                var keys = Win32Apis.CtrlAltShiftKeyState;
                var unicodeCharacter = Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys, hkl, out isDeadKey);
                character.Update(unicodeCharacter, isDeadKey);
            }
            var keys1 = Win32Apis.CtrlAltSGCAPKeyState;
            Win32Apis.ToUnicodeExWrap(key.VirtualCode, key.ScanCode, keys1, hkl, out isDeadKey);
        }
    }
}
