using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Parameters
{
#if DUPLICATE_OUT_OF_BUILD // built from 009_AlsarenModels/src/Base/Parameters/IRecordParamList.cs
    /// <summary>
    /// The type parameter name shadows the ParameterBase class; it is any item type.
    /// </summary>
    public interface IRecordParamList<ParameterBase>
    {
        ParameterBase this[RecordParams key] { get; }
    }

#endif
    /// <summary>
    /// List that also keeps a dictionary from record key to item, updated on every collection
    /// change.
    /// </summary>
    public class RecordNamedList<TValue> : NotificationList<TValue>, IRecordParamList<TValue>
        where TValue : ParameterBase
    {
        public new TValue this[RecordParams key]
        {
            get
            {
                // Equals(null) is true only if the key type defines it so; a value-type key never
                // equals null.
                if (key.Equals(null))
                {
                    throw new System.ArgumentNullException(nameof(key));
                }

                if (!_dictionary.TryGetValue(key, out var value))
                    throw new KeyNotFoundException(
                        $"Collection not contains item with key:{key}");

                return value;
            }
        }

        private Dictionary<RecordParams, TValue> _dictionary = new Dictionary<RecordParams, TValue>();

        public RecordNamedList(CollectionChangedEventHandler<TValue> collectionChangedCallback = null, int capacity = 4)
            : base(collectionChangedCallback, capacity)
        {
        }

        public RecordNamedList(IEnumerable<TValue> collection,
            CollectionChangedEventHandler<TValue> collectionChangedCallback = null)
            : base(collection, collectionChangedCallback)
        {
        }

        public new bool ContainsKey(RecordParams key)
        {
            if (key.Equals(null))
            {
                throw new System.ArgumentNullException(nameof(key));
            }

            return _dictionary.ContainsKey(key);
        }

        public T GetItem<T>(RecordParams key) where T : TValue
        {
            try
            {
                return (T) GetItem(key);
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("GetItem({0}) Failed. ex:{1}", key, ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Scans the list instead of the dictionary, skipping null items; returns -1 when absent.
        /// </summary>
        public new int IndexOfKey(RecordParams key)
        {
            if (key.Equals(null))
            {
                throw new System.ArgumentNullException(nameof(key));
            }
            for (int i = 0; i < Count; i++)
            {
                var item = (ParameterBase)Items[i];
                if (item == null)
                    continue;
                if (item.NameId().Equals(key))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns default instead of throwing for a missing key.
        /// </summary>
        public new TValue TryGetItem(RecordParams key)
        {
            if (key.Equals(null))
            {
                return default(TValue);
            }
            if (_dictionary.TryGetValue(key, out TValue value))
            {
                return value;
            }
            return default(TValue);
        }

        public new TValue GetItem(RecordParams key)
        {
            if (!key.Equals(null) && _dictionary.TryGetValue(key, out TValue value))
            {
                return value;
            }

            throw new KeyNotFoundException($"Collection not contains item with key:{key}");
        }

        protected override void OnCollectionChanged(IList<TValue> removed, IList<TValue> added)
        {
            // Removals are applied before additions, so replacing an item with one of the same key
            // leaves the new one mapped.
            if (removed != null)
            {
                foreach (var item in removed)
                {
                    if (item != null)
                    {
                        _dictionary.Remove(item.NameId());
                    }
                }
            }
            if (added != null)
            {
                foreach (var item in added)
                {
                    if (item != null)
                    {
                        // Items sharing a key overwrite each other; the last one added wins.
                        _dictionary[item.NameId()] = item;
                    }
                }
            }
            base.OnCollectionChanged(removed, added);
        }
    }
}
