/*
 * Records changes to a dictionary keyed by item name and merges repeated changes to one key into a
 * single net change. ValueChangedEventArgs holds one key's action with its old and new value. Its
 * Name is that key, so DictionaryChangedArgs can keep these records in a NamedList indexed by key.
 * Each keyed OnUpdate either starts a record, cancels an Added record on a later Removed, or hands
 * the change to Update to merge.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Alsaren.Infrastructure.Collections
{
    public class ValueChangedEventArgs<TKey, TValue> : EventArgs, INamedObject<TKey>
        where TValue : class, INamedObject<TKey>
    {
        /// <summary>
        /// Set once in the constructor and kept through every merge; only Action and NewValue
        /// change afterwards.
        /// </summary>
        readonly TValue _oldValue;

        public TKey Name { get; private set; }

        public TValue OldValue { get { return _oldValue; } }

        public TValue NewValue { get; private set; }

        public ValueChangedAction Action { get; private set; }

        public ValueChangedEventArgs(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue)
        {
            Name = key;
            NewValue = newValue;
            _oldValue = oldValue;
            Action = action;
        }

        /// <summary>
        /// Merges a later change into this one while the old value is kept: Added then Removed
        /// becomes Replaced (DictionaryChangedArgs drops such a pair instead), Removed then Added
        /// becomes Replaced, and a later Added on a Replaced throws.
        /// </summary>
        public void Update(ValueChangedAction action, TValue newValue)
        {
            switch (Action)
            {
                // An Added record stays Added after a Replaced, because the key still did not
                // exist before the batch.
                case ValueChangedAction.Added:
                    if (action == ValueChangedAction.Replaced)
                    {
                        action = ValueChangedAction.Added;
                    }
                    else if (action == ValueChangedAction.Removed)
                    {
                        action = ValueChangedAction.Replaced;
                    }
                    break;
                // Removed then Added becomes Replaced: removing v0 and then adding v1 under the
                // same key gives old v0 and new v1.
                case ValueChangedAction.Removed:
                    if (action == ValueChangedAction.Replaced)
                    {
                        throw new InvalidOperationException();
                    }
                    else if (action == ValueChangedAction.Added)
                    {
                        action = ValueChangedAction.Replaced;
                    }
                    break;
                // Replaced followed by Removed becomes Removed, taking the new value passed in;
                // Replaced after Replaced stays Replaced.
                case ValueChangedAction.Replaced:
                    if (action == ValueChangedAction.Added)
                    {
                        throw new InvalidOperationException();
                    }
                    break;
            }
            Action = action;
            NewValue = newValue;
        }
    }

    public class DictionaryChangedArgs<TKey, TValue> : EventArgs
        where TValue : class, INamedObject<TKey>
    {
        private readonly NamedList<TKey, ValueChangedEventArgs<TKey, TValue>> _modifiedItems;

        public INamedList<TKey, ValueChangedEventArgs<TKey, TValue>> ModifiedItems { get { return _modifiedItems; } }
        /// <summary>
        /// True while at least one key still carries a net change; an Added then Removed pair
        /// leaves nothing behind.
        /// </summary>
        public bool IsModified { get { return _modifiedItems.Count != 0; } }

        /// <summary>
        /// Both constructors chain to the parameterless one first, so the record list exists before
        /// OnUpdate runs.
        /// </summary>
        public DictionaryChangedArgs(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue)
            : this()
        {
            OnUpdate(key, action, oldValue, newValue);
        }

        public DictionaryChangedArgs(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems)
            : this()
        {
            OnUpdate(action, modifiedItems);
        }

        public DictionaryChangedArgs()
        {
            _modifiedItems = new NamedList<TKey, ValueChangedEventArgs<TKey, TValue>>();
        }

        public void OnUpdate(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue)
        {
            var item = _modifiedItems.TryGetItem(key);
            if (item == null)
            {
                item = new ValueChangedEventArgs<TKey, TValue>(key, action, oldValue, newValue);
                _modifiedItems.Add(item);
            }
            else if (item.Action == ValueChangedAction.Added && action == ValueChangedAction.Removed)
            {
                // A key added and removed again was never there: the two cancel out.
                _modifiedItems.Remove(item);
            }
            else
            {
                item.Update(action, newValue);
            }
        }

        public void OnUpdate(DictionaryChangedArgs<TKey, TValue> args)
        {
            // Entries are folded in one at a time, so each merges with any record already held for
            // its key.
            foreach (var item in args.ModifiedItems)
            {
                OnUpdate(item.Name, item.Action, item.OldValue, item.NewValue);
            }
        }

        public void OnUpdate(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems)
        {
            // Replaced is ignored here because a bare key/value pair carries only one value;
            // replacements arrive through the keyed overload.
            if (modifiedItems == null || modifiedItems.Length == 0 || action == ValueChangedAction.Replaced)
            {
                return;
            }

            foreach (var item in modifiedItems)
            {
                // Added records get a null old value and Removed records a null new value.
                OnUpdate(item.Key, action, action == ValueChangedAction.Added ? null : item.Value,
                    action == ValueChangedAction.Removed ? null : item.Value);
            }
        }
    }
}
