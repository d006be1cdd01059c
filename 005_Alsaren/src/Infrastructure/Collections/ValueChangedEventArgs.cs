using System;

namespace Alsaren.Infrastructure.Collections {
    /// <summary>
    /// Describes one keyed change. Update folds a later change into an earlier one so a batch
    /// reports only the net effect.
    /// </summary>
    public class ValueChangedEventArgs<TKey, TValue> : EventArgs, INamedObject<TKey> where TValue : class, INamedObject<TKey> {
        private readonly TValue _oldValue;
        public TKey Name { get; private set; }
        public TValue OldValue { get { return _oldValue; } }
        public TValue NewValue { get; private set; }
        public ValueChangedAction Action { get; private set; }
        public ValueChangedEventArgs(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue) {
            Name = key;
            NewValue = newValue;
            _oldValue = oldValue;
            Action = action;
        }

        /// <summary>
        /// Merging rules: Added followed by Removed becomes Replaced (DictionaryChangedArgs drops
        /// such a pair instead), Removed followed by Added becomes Replaced, and Replaced takes the
        /// later action. OldValue is never changed, so the first old value is kept.
        /// </summary>
        public void Update(ValueChangedAction action, TValue newValue) {
            switch (Action) {
                case ValueChangedAction.Added:
                    // Replaced after Added stays Added with the new value; Replaced after Removed
                    // or Added after Replaced contradicts the earlier state and throws.
                    if (action == ValueChangedAction.Replaced)
                        action = ValueChangedAction.Added;
                    if (action == ValueChangedAction.Removed)
                        action = ValueChangedAction.Replaced;
                    break;
                case ValueChangedAction.Removed:
                    if (action == ValueChangedAction.Replaced)
                        throw new InvalidOperationException();
                    if (action == ValueChangedAction.Added)
                        action = ValueChangedAction.Replaced;
                    break;
                case ValueChangedAction.Replaced:
                    if (action == ValueChangedAction.Added)
                        throw new InvalidOperationException();
                    break;
            }
            this.Action = action;
            this.NewValue = newValue;
        }
    }
}
