/*
 * Records what one key produces in one keyboard state, and is keyed by that state in named
 * collections. The owning key fills it through Update or resets it through Clear.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.SoftKeyboardModule
{
    public class Character : INamedObject<KeyboardStates>
    {
        public string Description { get; private set; }
        public string Value { get; private set; }
        public KeyboardStates State { get; private set; }
        public bool IsDeadKey { get; private set; }
        public bool IsEnabled { get; private set; }
        KeyboardStates INamedObject<KeyboardStates>.Name
        {
            get { return State; }
        }

        internal Character(KeyboardStates state)
        {
            State = state;
        }

        internal void Update(string character, bool isDeadKey)
        {
            Description = character;
            IsDeadKey = isDeadKey;
            // The entry counts as enabled only when the produced text is non-empty, so a null or
            // empty translation disables it.
            IsEnabled = !string.IsNullOrEmpty(Description);
        }

        internal void Clear()
        {
            Description = string.Empty;
            IsDeadKey = false;
            IsEnabled = false;
        }
    }
}
