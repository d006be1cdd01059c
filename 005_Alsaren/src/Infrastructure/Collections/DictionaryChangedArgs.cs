using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Description of DictionaryChangedArgs.
    /// </summary>
    public class DictionaryChangedArgs<TKey, TValue> : EventArgs where TValue : class, INamedObject<TKey>
    {
        /// <summary>
        /// Change records keyed by item name, so repeated updates to one key merge into a single
        /// entry instead of piling up.
        /// </summary>
        private readonly NamedList<TKey, ValueChangedEventArgs<TKey, TValue>> _modifiedItems;

        public INamedList<TKey, ValueChangedEventArgs<TKey, TValue>> ModifiedItems
        {
            get { return _modifiedItems; }
        }

        public bool IsModified
        {
            get { return _modifiedItems.Count != 0; }
        }
		/// <summary>
		/// Seeds the record with one change; same merge rules as the matching OnUpdate.
		/// </summary>
		public DictionaryChangedArgs(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue) : this()
        {
            OnUpdate(key, action, oldValue, newValue);
        }

        public DictionaryChangedArgs(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems) 
            : this()
        {
            OnUpdate(action, modifiedItems);
        }

        /// <summary>
        /// Constructs DictionaryChangedArgs.
        /// </summary>
        public DictionaryChangedArgs()
        {
            _modifiedItems = new NamedList<TKey, ValueChangedEventArgs<TKey, TValue>>(null, 4);
        }

        /// <summary>
        /// The first change for a key keeps its original old value; later changes for that key only
        /// pass the new action and new value to Update, except a removal of a key added in this
        /// record, which drops its entry.
        /// </summary>
        public void OnUpdate(TKey key, ValueChangedAction action, TValue oldValue, TValue newValue)
        {
			var valueArgs = _modifiedItems.TryGetItem(key);
            if (valueArgs == null)
            {
				valueArgs = new ValueChangedEventArgs<TKey, TValue>(key, action, oldValue, newValue);
                _modifiedItems.Add(valueArgs);
            }
            else if (valueArgs.Action == ValueChangedAction.Added && action == ValueChangedAction.Removed)
            {
                // A key added and removed again was never there: the two cancel out.
                _modifiedItems.Remove(valueArgs);
            }
            else
            {
				valueArgs.Update(action, newValue);
            }
        }

        /// <summary>
        /// Folds another batch into this one, entry by entry, using the same per-key merge.
        /// </summary>
        public void OnUpdate(DictionaryChangedArgs<TKey, TValue> args)
        {
            foreach (var item in args.ModifiedItems)
            {
                OnUpdate(item.Name, item.Action, item.OldValue, item.NewValue);
            }
        }


        /// <summary>
        /// Replaced is skipped because a single pair cannot supply both an old and a new value;
        /// null or empty input is a no-op.
        /// </summary>
        public void OnUpdate(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems)
        {
            if (modifiedItems == null || modifiedItems.Length == 0 || action == ValueChangedAction.Replaced)
            {
                return;
            }

            foreach (var modifiedItem in modifiedItems)
            {
                // Added has no old value and Removed has no new value, so the pair's value fills
                // only the side that applies.
                var oldValue = action == ValueChangedAction.Added ? default(TValue) : modifiedItem.Value;
                var newValue = action == ValueChangedAction.Removed ? default(TValue) : modifiedItem.Value;
				OnUpdate(modifiedItem.Key, action, oldValue, newValue);
            }
        }
    }
}
